// Stand-in for the Google Analytics V4 plug-in: logs what it is given.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public void StartSession()
	{
		Debug.Log("GoogleAnalyticsV4.StartSession");
	}

	public void SetUserIDOverride(string userID)
	{
		Debug.Log("GoogleAnalyticsV4.SetUserIDOverride " + userID);
	}

	public void LogScreen(string title)
	{
		Debug.Log("GoogleAnalyticsV4.LogScreen " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("GoogleAnalyticsV4.LogEvent " + eventCategory + " " + eventAction + " " + eventLabel + " " + value);
	}

	public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
	{
		Debug.Log("GoogleAnalyticsV4.LogTransaction " + transID + " " + affiliation + " " + revenue + " " + tax + " " + shipping + " " + currencyCode);
	}
}
