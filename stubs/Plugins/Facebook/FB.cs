// Plain stand-in for the Facebook SDK for Unity (Facebook.Unity): FB, AccessToken and the delegates,
// answering from the small social graph held in memory by SocialGraph. Every callback runs at once,
// before the call returns (synchronously).
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, DELETE }

	public class AccessToken
	{
		internal AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}

		// Null while logged out.
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; private set; }
		public string UserId { get; private set; }
	}

	public static class FB
	{
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init()
		{
		}

		// Logs in at once as SocialGraph.PlayerId, granting what is asked.
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string userId = SocialGraph.Player().id;
			AccessToken.CurrentAccessToken = new AccessToken("stand-in-token-" + userId, userId);
			Reply(callback, new Result(new Dictionary<string, object> { { "access_token", AccessToken.CurrentAccessToken.TokenString }, { "user_id", userId } }));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		// Answers the queries the game makes from the graph (see SocialGraph.Answer); Error is set for anything else.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			string error = IsLoggedIn ? null : "Not logged in.";
			Dictionary<string, object> answer = error == null ? SocialGraph.Answer(query, method, out error) : null;
			Reply(callback, new Result(answer, error));
		}

		// Delivers one request to each recipient (no recipients: cancelled, as closing the friend selector).
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			List<string> recipients = to == null ? new List<string>() : new List<string>(to);
			string error = !IsLoggedIn ? "Not logged in." : recipients.Exists(id => !SocialGraph.users.ContainsKey(id)) ? "Unknown recipient." : null;
			if (error != null || recipients.Count == 0)
			{
				Reply(callback, new Result(null, error, error == null));
				return;
			}
			string requestId = SocialGraph.Deliver(AccessToken.CurrentAccessToken.UserId, recipients, message, data);
			Reply(callback, new Result(new Dictionary<string, object> { { "request", requestId }, { "to", recipients.ConvertAll(id => (object)id) } }));
		}

		// Records the share's title in SocialGraph.Shares.
		public static void ShareLink(string contentTitle = "", FacebookDelegate<IShareResult> callback = null)
		{
			if (!IsLoggedIn)
			{
				Reply(callback, new Result(null, "Not logged in."));
				return;
			}
			SocialGraph.Shares.Add(contentTitle);
			Reply(callback, new Result(new Dictionary<string, object> { { "postId", AccessToken.CurrentAccessToken.UserId + "_" + SocialGraph.Shares.Count } }));
		}

		internal static void Reply<T>(FacebookDelegate<T> callback, Result result) where T : IResult
		{
			if (callback != null) callback((T)(object)result);
		}

		public static class Canvas
		{
			// Never charges: every payment answers as cancelled by the user.
			public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null,
				string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
			{
				Reply(callback, new Result(null, null, true));
			}
		}
	}
}
