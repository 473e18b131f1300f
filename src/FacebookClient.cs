/*
 * Wraps the Facebook SDK for login, friends and app requests. Login asks for read permissions; on
 * success LoginCallback raises LoginHandler with the token and user id, then calls ReadRequests.
 * ReadRequests fills lifeRequests and lifeGifts, passes each request to GlobalManager's
 * requestManager, saves it, and raises OnRequestsReady. Logout clears both lists. Graph errors end
 * a callback silently, so handlers and callbacks are not called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Facebook.Unity;

// The player's Facebook session: log-in and log-out, friends and their pictures, and lives asked for
// and given through app requests.
public class FacebookClient : MonoBehaviour
{
	// The data of an app request: a life given, or an ask for lives.
	const string LifeData = "life";
	const string AskData = "ask";

	public delegate void OnLogin(string token, string userId);
	public OnLogin LoginHandler;

	public delegate void OnLoggedOut();
	public OnLoggedOut LoggedOutHandler;

	public delegate void RequestsReady(List<Request> requests);
	public RequestsReady OnRequestsReady;

	public delegate void FriendsListReceived(List<FriendData> friends);

	public FacebookImageDataStore imageDataStore;
	public FacebookFriendDataStore friendDataStore;

	// From the last ReadRequests: asks for lives, and lives given.
	[HideInInspector]
	public List<Request> lifeRequests = new List<Request>();
	[HideInInspector]
	public List<Request> lifeGifts = new List<Request>();

	void Awake()
	{
		// The store gets this component as its host, so picture downloads run as coroutines on
		// this object.
		imageDataStore = new FacebookImageDataStore(this);
		friendDataStore = new FacebookFriendDataStore();

		FB.Init();
	}

	public void Login()
	{
		FB.LogInWithReadPermissions(new List<string>() { "public_profile", "user_friends" }, LoginCallback);
	}

	void LoginCallback(ILoginResult result)
	{
		// A cancelled or failed login leaves FB.IsLoggedIn false, so no handler is raised and
		// requests are not read.
		if (!FB.IsLoggedIn)
		{
			return;
		}

		if (LoginHandler != null)
		{
			LoginHandler(AccessToken.CurrentAccessToken.TokenString, AccessToken.CurrentAccessToken.UserId);
		}

		ReadRequests();
	}

	public void Logout()
	{
		FB.LogOut();

		// Both lists are emptied so requests from the session that ended are not shown.
		lifeRequests.Clear();
		lifeGifts.Clear();

		if (LoggedOutHandler != null)
		{
			LoggedOutHandler();
		}
	}

	public void GetFriends(FriendsListReceived cb)
	{
		FB.API("me/friends", HttpMethod.GET, delegate (IGraphResult result)
		{
			if (result.Error != null)
			{
				// On an error cb is never called, and the friend store keeps its old list.
				return;
			}

			List<FriendData> friends = new List<FriendData>();
			foreach (object o in result.ResultDictionary["data"] as List<object>)
			{
				Dictionary<string, object> entry = o as Dictionary<string, object>;
				FriendData f = new FriendData();
				f.id = entry["id"] as string;
				f.username = entry["name"] as string;
				friends.Add(f);
			}

			// The store is filled before cb runs, so cb can look friends up by id.
			friendDataStore.SetFriends(friends);
			cb(friends);
		});
	}

	// Reads the app requests sent to the player into the RequestManager and lifeRequests / lifeGifts.
	public void ReadRequests()
	{
		FB.API("me/apprequests", HttpMethod.GET, delegate (IGraphResult result)
		{
			if (result.Error != null)
			{
				return;
			}

			List<Request> requests = new List<Request>();
			// The lists are cleared only once a result arrives; after an error they keep the
			// previous read.
			lifeRequests.Clear();
			lifeGifts.Clear();

			foreach (object o in result.ResultDictionary["data"] as List<object>)
			{
				Dictionary<string, object> entry = o as Dictionary<string, object>;
				string data = entry["data"] as string;
				// Requests carrying any other data are skipped: they go into no list and not to
				// the request manager.
				if (data != LifeData && data != AskData)
				{
					continue;
				}

				Dictionary<string, object> from = entry["from"] as Dictionary<string, object>;
				Request r = new Request();
				r.id = entry["id"] as string;
				r.userId = from["id"] as string;
				r.userName = from["name"] as string;
				r.isAsk = data == AskData;
				// A created_time with any offset other than a literal +0000 makes ParseExact
				// throw; the styles give the result a Utc kind.
				r.timeCreated = DateTime.ParseExact(entry["created_time"] as string, "yyyy-MM-dd'T'HH:mm:ss'+0000'",
					CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

				requests.Add(r);
				if (r.isAsk)
				{
					lifeRequests.Add(r);
				}
				else
				{
					lifeGifts.Add(r);
				}

				GlobalManager.Instance.requestManager.AddRequest(r);
			}

			// Saved once, after every request has been added.
			GlobalManager.Instance.requestManager.SaveToDisk();

			if (OnRequestsReady != null)
			{
				OnRequestsReady(requests);
			}
		});
	}

	// Answers friends' asks with a life each; the asks answered are deleted, so ReadRequests doesn't bring them back.
	public void SendHelp(List<string> ids)
	{
		// Asks are deleted before they are removed from the list, since FindAll needs them there.
		// Every ask from a listed user goes, not just one.
		lifeRequests.FindAll(r => ids.Contains(r.userId)).ForEach(r => FB.API(r.id, HttpMethod.DELETE, null));
		lifeRequests.RemoveAll(r => ids.Contains(r.userId));
		// Lives go to every id given, including ids that had no ask.
		SendLivesToMany(ids);
	}

	public void SendLivesToMany(List<string> ids)
	{
		FB.AppRequest
		(
			message: "extra life", to: ids, filters: null, excludeIds: null, maxRecipients: null,
			data: LifeData, title: "extra life", callback: (result) =>
				{
					Debug.Log(result.RawResult);
				}
		);
	}

	public void ShareJustPassed(List<string> friendIds)
	{
		List<string> names = new List<string>();
		friendIds.ForEach(id =>
		{
			string name = friendDataStore.GetFriend(id).username;
			if (!string.IsNullOrEmpty(name))
			{
				names.Add(name);
			}
		});

		string title = names.Count > 0 ? "I just passed " + string.Join(", ", names.ToArray()) + "!" : "I just passed a friend!";
		FB.ShareLink(contentTitle: title, callback: (result) =>
		{
			Debug.Log(result.RawResult);
		});
	}
}
