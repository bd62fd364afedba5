using UnityEngine;
using System.Collections.Generic;
public class AppFlyerStartUp : MonoBehaviour
{
    // The follwing two must be set for each game:
    static string c_DevKey = "YOUR_APPSFLYER_DEV_KEY";         // AppsFlyer dev key
    static string c_AndroidPackage = "YOUR_APP_PACKAGE_ID";  // This is your application package name. iTunes app id or android bundle id

    // Use this function instead of Awake: (avoid perfornace overide for iOS)
    void Start()
    {
        // The dev key and app id must be set before conversion data is requested.
        AppsFlyer.init(c_DevKey);   
        AppsFlyer.setAppID(c_AndroidPackage); // For Android games only
        AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
    }

    /// <summary>
    /// Sets the user id before tracking the launch, so the launch event carries it.
    /// </summary>
    public static void Init(string userId)
    {
        AppsFlyer.setCustomerUserID (userId);
        AppsFlyer.trackAppLaunch ();
    }

    public static void TrackPurchaseEvent(string currency, string revenue, string quantity)
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        // A null currency is sent as an empty string rather than left out.
        eventValue.Add("af_currency", string.IsNullOrEmpty(currency) ? string.Empty : currency);
        eventValue.Add("af_revenue", revenue);
        eventValue.Add("af_quantity", quantity);
        AppsFlyer.trackRichEvent("af_purchase", eventValue);
    }
}
