using UnityEngine;

/// <summary>
/// Marker: a level opened on its own in the editor holds one, and GlobalManager starts it directly.
/// </summary>
public class LevelTester : MonoBehaviour {
}
