/*
 * Shows the player's picture and one image slot per passed friend, with a message naming a friend.
 * Init subscribes once to the image and friend stores, clears earlier entries and adds each
 * friend. friendIds keeps the same order as the visible slots, so id-based store updates refresh
 * the matching slot or the message. SharePassed hands the collected ids to the Facebook client.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using UnityEngine.Analytics;

public class FriendsPassedController : MonoBehaviour {

	public Image yourImage;
	public List<Image> friendImages;
	List<string> friendIds;
	public TextMeshProUGUI text;
	int currentVisible;

	FacebookImageDataStore imageStore;
	FacebookFriendDataStore friendStore;

	private static Action<Image> di;

	void Start () {
		
	}

	public void FriendUpdate(string id) {
		// Only a name update for the first listed friend rewrites the message.
		if(friendIds.Count > 0 && id == friendIds[0]) {
			if(!string.IsNullOrEmpty(friendStore.GetFriend(id).username)) {
				text.text = "You have passed " + friendStore.GetFriend(id).username + "!";
			}
		}
	}
	public void ImagesUpdated(string id) {
		if(Facebook.Unity.AccessToken.CurrentAccessToken != null && id == Facebook.Unity.AccessToken.CurrentAccessToken.UserId) {
			yourImage.sprite = imageStore.GetImage(id);
		}
		for (int i = 0; i < friendIds.Count; i++) {
			if(id == friendIds[i]) {
				Sprite spr = imageStore.GetImage(id);
				if(spr != null) {
					friendImages[i].sprite = spr;
				}
			}
		}
	}
	
	public void HideImages() {
		if(friendImages != null) {
			friendImages.ForEach((Image i) => i.gameObject.SetActive(false));

			if(friendIds != null)
				friendIds.Clear();
		}

		currentVisible = 0;
	}

	public void Init(List<FriendData> friends) {
		// The null checks make each subscription happen once per instance, so calling Init again
		// adds no duplicate handlers.
		if(imageStore == null) {
			friendIds = new List<string>();
			imageStore = GlobalManager.Instance.facebookClient.imageDataStore;
			imageStore.UpdateHandler += ImagesUpdated;
		}
		if(friendStore == null) {
			friendStore = GlobalManager.Instance.facebookClient.friendDataStore;
			friendStore.UpdateHandler += FriendUpdate;
		}


		// Slots are hidden and ids cleared before adding, so each Init shows only the given
		// friends.
		HideImages();
		if(friends != null) 
			friends.ForEach((FriendData f) => {
				AddFriend(f);
			}
		);
		if(Facebook.Unity.AccessToken.CurrentAccessToken != null) {
			if(imageStore.GetImage(Facebook.Unity.AccessToken.CurrentAccessToken.UserId) != null) {
				yourImage.sprite = imageStore.GetImage(Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
			}
		}
	}

	public void AddFriend(FriendData f) {
		if(friendImages == null) {
			return;
		}
		// Friends beyond the number of slots are ignored: with three slots, a fourth AddFriend
		// changes neither an image nor the text.
		if(currentVisible < friendImages.Count) {			
			friendImages[currentVisible].gameObject.SetActive(true);
			Sprite spr = imageStore.GetImage(f.id);
			if(spr != null) {
				friendImages[currentVisible].sprite = spr;
			}
			friendIds.Add(f.id);
			currentVisible++;

			// The message names the most recently added friend, or uses a generic line while the
			// name is still unknown.
			if(!string.IsNullOrEmpty(friendStore.GetFriend(f.id).username)) {
				text.text = "You have passed " + friendStore.GetFriend(f.id).username + "!";
			} else {
				text.text = "You have passed a friend!";
			}
		}
	}

	public void SharePassed() {
		Analytics.CustomEvent("passedFriend");
		GlobalManager.Instance.facebookClient.ShareJustPassed(friendIds);
	}
}
