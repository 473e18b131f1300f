/*
 * A MonoBehaviour with no members; attached, it does nothing on its own.
 */
using UnityEngine;

public class TrackingManager : MonoBehaviour
{
}
