using UnityEngine;

/// <summary>
/// A gem. Taking it only calls onPickedUp with the gem's object; the owner (GemManager in golf,
/// ObstacleGenerator in HoloHop) counts it and hides it.
/// </summary>
public class Pickup : MonoBehaviour {

	public delegate void PickedUp(GameObject g);

	public int value = 1;
	public PickedUp onPickedUp;

	void OnTriggerEnter(Collider other) {
		if(other.gameObject.layer != LayerMask.NameToLayer("Player")) {
			return;
		}

		if(onPickedUp != null) {
			onPickedUp(gameObject);
		}
	}
}
