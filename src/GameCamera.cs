/*
 * Empty camera component with no fields or behaviour.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {

	
}
