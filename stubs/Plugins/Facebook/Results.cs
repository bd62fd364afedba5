// Stand-in for the Facebook SDK's result types and delegates (Facebook.Unity).
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET
	}

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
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

	public interface IAppLinkResult : IResult
	{
		string Url { get; }
	}

	internal sealed class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult, IPayResult, IAppLinkResult
	{
		// The answer is the JSON of values; the dictionary is read back from it as the SDK parses it.
		public Result(Dictionary<string, object> values, bool cancelled = false, string error = null)
		{
			RawResult = Json.Serialize(values);
			ResultDictionary = (Dictionary<string, object>)Json.Deserialize(RawResult);
			Cancelled = cancelled;
			Error = error;
		}

		public string Error { get; private set; }
		public bool Cancelled { get; private set; }
		public string RawResult { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string Url { get; set; }
	}
}
