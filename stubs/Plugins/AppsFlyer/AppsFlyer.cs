// Stand-in for the AppsFlyer attribution plug-in: logs what it is given; loadConversionData sends
// the named receiver an organic conversion at once.
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyer : MonoBehaviour
{
	const string c_OrganicConversion = "{\"af_status\":\"Organic\",\"af_message\":\"organic install\"}";

	public static void init(string devKey)
	{
		Debug.Log("AppsFlyer.init " + devKey);
	}

	public static void setAppID(string appID)
	{
		Debug.Log("AppsFlyer.setAppID " + appID);
	}

	public static void setCustomerUserID(string customerUserID)
	{
		Debug.Log("AppsFlyer.setCustomerUserID " + customerUserID);
	}

	public static void trackAppLaunch()
	{
		Debug.Log("AppsFlyer.trackAppLaunch");
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		List<string> values = new List<string>();
		foreach (KeyValuePair<string, string> pair in eventValues)
			values.Add(pair.Key + "=" + pair.Value);
		Debug.Log("AppsFlyer.trackRichEvent " + eventName + " " + string.Join(",", values));
	}

	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
	{
		GameObject receiver = GameObject.Find(callbackObject);
		// When no object has that name nothing is sent, and callbackFailedMethod is never called
		// here; the SDK reports a failed conversion lookup through that method.
		if (receiver != null)
			receiver.SendMessage(callbackMethod, c_OrganicConversion, SendMessageOptions.DontRequireReceiver);
		else
			Debug.Log("AppsFlyer.loadConversionData: no object named " + callbackObject);
	}
}
