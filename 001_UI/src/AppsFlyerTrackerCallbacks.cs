using System.Collections.Generic;
using Core;
using Facebook.MiniJSON;
using UnityEngine;

/// <summary>
/// Receives the attribution plug-in's conversion data (AppFlyerStartUp names this object and its
/// two methods) and sends it to the server as a campaign metric once the user is logged in.
/// </summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
	static string s_ConversionData;

	public void didReceiveConversionData(string conversionData)
	{
		Debug.Log("AppsFlyer conversion data: " + conversionData);
		s_ConversionData = conversionData;
	}

	public void didReceiveConversionDataWithError(string error)
	{
		Debug.LogWarning("AppsFlyer conversion data error: " + error);
	}

	/// <summary>
	/// Sends the conversion data received, if any, in the order that FacebookHelper sends a deep
	/// link's campaign: campaign, ad set, ad name, source. Each data is sent once.
	/// </summary>
	public static void SendCampaignMetric()
	{
		if (string.IsNullOrEmpty(s_ConversionData))
			return;

		try
		{
			var data = Json.Deserialize(s_ConversionData) as Dictionary<string, object>;
			s_ConversionData = null;
			if (data == null)
				return;

			var campaign = new List<string>();
			foreach (string key in new[] { "campaign", "af_adset", "af_ad", "media_source" })
			{
				object value;
				campaign.Add(data.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty);
			}
			Singleton<Network.Client>.instance.DoSendCampaign(Singleton<GameManager>.instance.localUser, campaign, null);
		}
		catch (System.Exception exception)
		{
			Debug.LogException(exception);
		}
	}
}
