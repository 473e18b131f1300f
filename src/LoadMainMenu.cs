/*
 * Loads startScene when no GlobalManager instance exists yet; otherwise it removes its own object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadMainMenu : MonoBehaviour {

	// Use this for initialization
	void Start () {
        GlobalManager gm = GlobalManager.Instance;
        if (gm == null)
            SceneManager.LoadScene("startScene");
        else
            Destroy(gameObject);
	}
}
