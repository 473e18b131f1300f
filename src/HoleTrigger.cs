/*
 * Ends the level as a win when a collider on the Player layer enters this trigger.
 */
using UnityEngine;

public class HoleTrigger : MonoBehaviour {

	void OnTriggerEnter(Collider other) {
		if(other.gameObject.layer != LayerMask.NameToLayer("Player")) {
			return;
		}

		FindObjectOfType<GolfyGameManager>().OnLevelFinish(LevelFinish.WIN);
	}
}
