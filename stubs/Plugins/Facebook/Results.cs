// Plain stand-in for the Facebook SDK for Unity (Facebook.Unity): the result interfaces and the one result
// class behind them, for the small social graph held in memory by SocialGraph.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
		string RequestID { get; }
		IEnumerable<string> To { get; }
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	public interface IPayResult : IResult
	{
		long ErrorCode { get; }
	}

	// Nested objects are Dictionary<string, object>, arrays List<object>, as the SDK's JSON reader gives them.
	internal class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult, IPayResult
	{
		internal const long PayCancelled = 1383010;
		static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		internal Result(Dictionary<string, object> answer, string error = null, bool cancelled = false)
		{
			Error = error;
			Cancelled = cancelled;
			ResultDictionary = error != null ? new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } }
				: answer ?? new Dictionary<string, object> { { "cancelled", cancelled } };
			RawResult = JsonSerializer.Serialize(ResultDictionary, json);
			AccessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
		}

		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }
		public AccessToken AccessToken { get; private set; }
		public string RequestID { get { return Get("request") as string; } }
		public IEnumerable<string> To { get { List<object> to = Get("to") as List<object>; return to == null ? null : to.ConvertAll(o => (string)o); } }
		public string PostId { get { return Get("postId") as string; } }
		public long ErrorCode { get { object code = Get("error_code"); return code == null ? 0 : (long)code; } }

		object Get(string key)
		{
			object value;
			ResultDictionary.TryGetValue(key, out value);
			return value;
		}
	}
}
