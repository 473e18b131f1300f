/*
 * Holds only the enumeration of the three booster kinds.
 */
using UnityEngine;

public class Booster : MonoBehaviour {
    public enum BoosterType { SHIELD, BOUNCY, GemBooster }
}
