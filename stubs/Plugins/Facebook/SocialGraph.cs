// Plain stand-in for the Facebook SDK for Unity (Facebook.Unity): the small social graph it holds in memory
// (users, friendships, app requests, shares). Stand-in only: the example program and tests use it to act as
// other phones (add users and friends, send requests to the player) and to see what the player shared.
using System;
using System.Collections.Generic;
using System.IO;

namespace Facebook.Unity
{
	public static class SocialGraph
	{
		internal class User
		{
			public string id;
			public string name;
			public List<string> friends = new List<string>();
		}

		internal class Request
		{
			public string id, from, to, message, data;
			public DateTime created;
		}

		const string DefaultPlayerName = "Player";

		internal static readonly Dictionary<string, User> users = new Dictionary<string, User>();
		internal static readonly List<Request> requests = new List<Request>();
		static int lastRequest;

		// The user FB.LogInWithReadPermissions logs in as; created as "Player" on first use if not added.
		public const string PlayerId = "1000";

		// What the player shared, one title per FB.ShareLink.
		public static readonly List<string> Shares = new List<string>();

		// Every user's picture: one blank image shipped beside the stand-in.
		static string PictureUrl
		{
			get { return new Uri(Path.Combine(AppContext.BaseDirectory, "Plugins", "Facebook", "blank.png")).AbsoluteUri; }
		}

		public static void AddUser(string id, string name)
		{
			Find(id);
			users[id].name = name;
		}

		public static void AddFriends(string a, string b)
		{
			if (!Find(a).friends.Contains(b)) users[a].friends.Add(b);
			if (!Find(b).friends.Contains(a)) users[b].friends.Add(a);
		}

		// Returns the new request's id ("NUMBER_RECIPIENT", as the graph names them).
		public static string SendRequest(string fromId, string toId, string message, string data)
		{
			return Deliver(fromId, new List<string> { toId }, message, data) + "_" + toId;
		}

		// One request to each recipient, all under one number (returned).
		internal static string Deliver(string fromId, List<string> toIds, string message, string data)
		{
			string number = (++lastRequest + 1000).ToString();
			toIds.ForEach(toId => requests.Add(new Request { id = number + "_" + toId, from = Find(fromId).id, to = Find(toId).id, message = message, data = data, created = DateTime.UtcNow }));
			return number;
		}

		// Clears everything: users, requests, shares and the log-in.
		public static void Reset()
		{
			users.Clear();
			requests.Clear();
			Shares.Clear();
			lastRequest = 0;
			AccessToken.CurrentAccessToken = null;
		}

		internal static User Player()
		{
			return Find(PlayerId);
		}

		// Adds an unknown id as a user with an empty name (the player's id: named "Player").
		static User Find(string id)
		{
			if (!users.ContainsKey(id)) users[id] = new User { id = id, name = id == PlayerId ? DefaultPlayerName : "" };
			return users[id];
		}

		// GET "ID" / "ID?fields=name,picture", "ID/friends", "ID/apprequests" ("me" is the logged-in player),
		// DELETE "REQUESTID". Anything else: null with error set.
		internal static Dictionary<string, object> Answer(string query, HttpMethod method, out string error)
		{
			error = null;
			string fields = null;
			string path = query.TrimStart('/');
			if (path.Contains("?"))
			{
				Array.ForEach(path.Substring(path.IndexOf('?') + 1).Split('&'), p => { if (p.StartsWith("fields=")) fields = p.Substring(7); });
				path = path.Substring(0, path.IndexOf('?'));
			}
			string[] parts = path.Split('/');
			string node = parts[0] == "me" ? AccessToken.CurrentAccessToken.UserId : parts[0];
			Request request = requests.Find(r => r.id == node);
			User user = users.ContainsKey(node) ? users[node] : null;
			if (request != null && parts.Length == 1 && method == HttpMethod.DELETE)
			{
				requests.Remove(request);
				return new Dictionary<string, object> { { "success", true } };
			}
			if (user != null && parts.Length == 1 && method == HttpMethod.GET)
			{
				Dictionary<string, object> answer = new Dictionary<string, object> { { "id", user.id } };
				if (fields == null || fields.Contains("name")) answer["name"] = user.name;
				if (fields != null && fields.Contains("picture"))
				{
					answer["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", PictureUrl } } } };
				}
				return answer;
			}
			if (user != null && parts.Length == 2 && parts[1] == "friends" && method == HttpMethod.GET)
			{
				return Data(user.friends.ConvertAll(id => (object)Entry(users[id])));
			}
			if (user != null && parts.Length == 2 && parts[1] == "apprequests" && method == HttpMethod.GET)
			{
				return Data(requests.FindAll(r => r.to == user.id).ConvertAll(r => (object)RequestEntry(r)));
			}
			error = "No such " + method + " query: " + path;
			return null;
		}

		static Dictionary<string, object> Data(List<object> entries)
		{
			return new Dictionary<string, object> { { "data", entries } };
		}

		static Dictionary<string, object> Entry(User user)
		{
			return new Dictionary<string, object> { { "id", user.id }, { "name", user.name } };
		}

		static Dictionary<string, object> RequestEntry(Request r)
		{
			return new Dictionary<string, object> { { "id", r.id }, { "from", Entry(users[r.from]) }, { "to", Entry(users[r.to]) },
				{ "message", r.message }, { "data", r.data }, { "created_time", r.created.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'") } };
		}
	}
}
