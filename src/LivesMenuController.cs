using UnityEngine;

// The lives menu: lists the lives sent by friends, each to be accepted on its own.
public class LivesMenuController : MonoBehaviour
{
	public RequestController requestPrefab;
	public Transform content;

	public void Populate()
	{
		// Entries from the last time the menu was shown are replaced.
		foreach (Transform child in content)
		{
			Destroy(child.gameObject);
		}

		GlobalManager.Instance.facebookClient.lifeGifts.ForEach(r =>
		{
			RequestController entry = Instantiate(requestPrefab, content);
			entry.SetRequestData(r);
		});
	}
}
