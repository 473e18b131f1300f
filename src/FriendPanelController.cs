/*
 * Shows one friend's name, picture and a toggle. On its first call, SetFriendData subscribes to
 * the shared image store, so a picture that loads later for this friend's id replaces the sprite.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class FriendPanelController : MonoBehaviour {

	public FriendData friendData;
	private FacebookClient fbClient;

	public TextMeshProUGUI name;
	public Image image;
	public Toggle toggle;

	void Start () {
		
	}

	void Update () {
		
	}


	public void ImageDictionaryEntryUpdated(string id) {
		if(id == friendData.id) {
			image.sprite = fbClient.imageDataStore.GetImage(friendData.id);
		}
	}
	public void SetFriendData(FriendData data) {
		if(fbClient == null) {
			fbClient = FindObjectOfType<FacebookClient>();
			fbClient.imageDataStore.UpdateHandler += ImageDictionaryEntryUpdated;
		}

		friendData = data;
		if(toggle != null)
			toggle.isOn = true;

		if(name != null) {
			name.text = friendData.username;
		}
		// If no image is stored yet, the current sprite stays until the update handler supplies
		// one.
		Sprite s = fbClient.imageDataStore.GetImage(friendData.id);
		if(s != null) {
			image.sprite = s;
		}
	}
}
