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
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
	}

	public interface IPayResult : IResult
	{
	}

	// Nested objects are Dictionary<string, object>, arrays List<object>, as the SDK's JSON reader gives them.
	internal class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult, IPayResult
	{
		static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		internal Result(Dictionary<string, object> answer, string error = null, bool cancelled = false)
		{
			Error = error;
			Cancelled = cancelled;
			ResultDictionary = error != null ? new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } }
				: answer ?? new Dictionary<string, object> { { "cancelled", cancelled } };
			RawResult = JsonSerializer.Serialize(ResultDictionary, json);
		}

		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }
	}
}
