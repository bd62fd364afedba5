// Stand-in for the Facebook SDK (Facebook.Unity): Init succeeds; login grants the asked permissions to
// the account whose id is in FB_STANDIN_USER (cancelled when unset); Graph calls answer from it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FacebookSettings
	{
		/// <summary>
		/// The app ids are a fixed list set in code here, whereas the SDK's FacebookSettings takes
		/// them from the settings asset saved in the project.
		/// </summary>
		static List<string> s_AppIds = new List<string> { "standin-app-0", "standin-app-1" };

		public static string AppId { get { return s_AppIds[0]; } }

		public static List<string> AppIds
		{
			get { return s_AppIds; }
			set { s_AppIds = value; }
		}
	}

	public class AccessToken
	{
		internal AccessToken(string userId, List<string> permissions)
		{
			UserId = userId;
			TokenString = Guid.NewGuid().ToString("N");
			Permissions = permissions;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		internal List<string> Permissions { get; private set; }
	}

	public static class FB
	{
		const string c_UserVariable = "FB_STANDIN_USER";
		const string c_AppLinkVariable = "FB_STANDIN_APPLINK";

		static bool s_IsInitialized;

		public static bool IsInitialized { get { return s_IsInitialized; } }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Init(FacebookSettings.AppId, onHideUnity: onHideUnity, onInitComplete: onInitComplete);
		}

		public static void Init(string appId, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false, bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US", HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
		{
			Debug.Log("FB.Init appId=" + appId);
			// Init completes synchronously and calls onInitComplete before it returns, while the
			// SDK reports completion later.
			s_IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
			Debug.Log("FB.ActivateApp");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Result result;
			string userId = Environment.GetEnvironmentVariable(c_UserVariable);
			if (!s_IsInitialized)
			{
				result = new Result(new Dictionary<string, object>(), false, "FB.Init has not been called");
			}
			else if (string.IsNullOrEmpty(userId))
			{
				result = new Result(new Dictionary<string, object> { { "cancelled", true } }, true);
			}
			else
			{
				List<string> granted = permissions != null ? new List<string>(permissions) : new List<string>();
				AccessToken token = new AccessToken(userId, granted);
				AccessToken.CurrentAccessToken = token;
				result = new Result(new Dictionary<string, object>
				{
					{ "user_id", token.UserId },
					{ "access_token", token.TokenString },
					{ "granted_permissions", granted }
				});
			}

			// The login callback also runs before the call returns, and no login dialog is shown.
			if (callback != null)
				callback(result);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Debug.Log("FB.API " + method + " " + query);
			// The result comes from Graph.Answer and reaches the callback before API returns,
			// while the SDK answers only after its Graph API request completes.
			Result result = Graph.Answer(query);
			if (callback != null)
				callback(result);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Debug.Log("FB.AppRequest " + title + ": " + message);
			// Every app request succeeds without a dialog and gets a fresh random request id.
			Dictionary<string, object> values = new Dictionary<string, object> { { "request", Guid.NewGuid().ToString("N") } };
			List<string> recipients = to != null ? new List<string>(to) : new List<string>();
			if (recipients.Count > 0)
				values["to"] = recipients;

			if (callback != null)
				callback(new Result(values));
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("FB.FeedShare " + linkName + ": " + linkCaption);
			string userId = IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : "0";
			if (callback != null)
				callback(new Result(new Dictionary<string, object> { { "id", userId + "_" + Guid.NewGuid().ToString("N") } }));
		}

		// The link the app was opened with comes from FB_STANDIN_APPLINK (empty: none); it is answered
		// at the end of the frame, as the SDK's native call answers later.
		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			string url = Environment.GetEnvironmentVariable(c_AppLinkVariable) ?? string.Empty;
			Action answer = null;
			answer = () =>
			{
				UnityEngine.StandIn.Engine.frameEnded -= answer;
				Result result = new Result(new Dictionary<string, object> { { "url", url } });
				result.Url = url;
				callback(result);
			};
			UnityEngine.StandIn.Engine.frameEnded += answer;
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("FB.LogAppEvent " + logEvent + " " + valueToSum);
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("FB.LogPurchase " + logPurchase + " " + currency);
		}

		public static class Canvas
		{
			// No store pays here: every payment is cancelled.
			public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
			{
				Debug.Log("FB.Canvas.Pay " + product);
				if (callback != null)
					callback(new Result(new Dictionary<string, object> { { "cancelled", true } }, true));
			}
		}
	}
}
