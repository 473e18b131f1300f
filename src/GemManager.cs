/*
 * Wires every gem in the scene to the game manager and hides each one once taken.
 */
using UnityEngine;

/// <summary>
/// Joins the level's gems to the GolfyGameManager.
/// </summary>
public class GemManager : MonoBehaviour {

	/// <summary>
	/// Only gems present when Init runs are wired.
	/// </summary>
	public void Init() {
		Pickup[] pickups = FindObjectsOfType<Pickup>();
		for(int i = 0; i < pickups.Length; i++) {
			pickups[i].onPickedUp = OnPickedUp;
		}
	}

	void OnPickedUp(GameObject g) {
		// A gem that is already hidden is neither counted nor sounded again.
		if(g.activeSelf) {
			FindObjectOfType<GolfyGameManager>().GemPickup(g.GetComponent<Pickup>().value);
			GlobalManager.Instance.soundManager.PlaySound(GlobalManager.Instance.soundManager.gem, 1f);
		}

		g.SetActive(false);
	}
}
