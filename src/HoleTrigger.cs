using UnityEngine;

public class HoleTrigger : MonoBehaviour {

	void OnTriggerEnter(Collider other) {
		if(other.gameObject.layer != LayerMask.NameToLayer("Player")) {
			return;
		}

		// Finishing the level stops the play, so the win is given once
		GolfyGameManager gameManager = FindObjectOfType<GolfyGameManager>();
		if(gameManager.IsPlaying()) {
			gameManager.OnLevelFinish(LevelFinish.WIN);
		}
	}
}
