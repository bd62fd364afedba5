// Stand-in for the engine's analytics and crash reporting services (UnityEngine.Analytics,
// UnityEngine.CrashLog): plain stand-ins that log what they are given.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	public static class Analytics
	{
		/// <summary>
		/// The result is always Ok here. Unity can return other AnalyticsResult values, for
		/// instance on too many items.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? string.Empty : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Analytics: " + customEventName + " {" + data + "}");
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
		{
			Debug.Log("Analytics: transaction " + productId + " " + amount + " " + currency);
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.CrashLog
{
	public static class CrashReporting
	{
		public static void Init(string projectId, string version = "", string userId = "")
		{
			Debug.Log("CrashReporting: init " + projectId + " version " + version + " user " + userId);
		}
	}
}
