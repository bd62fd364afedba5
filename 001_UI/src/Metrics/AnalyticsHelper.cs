/*
 * Sends analytics events to Google Analytics, Unity Analytics and Facebook, choosing the backends
 * by testing bits of a Platform value. It also sends game events to the game server through Client
 * coroutines. Generic events, screens and button clicks go through Log and LogScreen. Purchases
 * take a fixed route to Unity, Facebook and AppsFlyer. The GoogleAnalyticsV4 component must be on
 * the same GameObject, because Awake fetches it and every Google call uses that reference.
 */
using Core;
using Metrics;
using Network;
using System.Collections.Generic;
using UI;
using Utils;
using UnityEngine;
using UnityEngine.Analytics;
using System;

namespace Metrics
{
    public class AnalyticsHelper : Singleton<AnalyticsHelper>
    {
        /// <summary>
        /// A backend is used when a bitwise AND of the passed value with that backend's member is
        /// non-zero.
        /// </summary>
        [Flags]
        public enum Platform { Google = 1, Unity = 2, Facebook = 3 };

        private GoogleAnalyticsV4 googleAnalytics;

        protected override void Awake()
        {
            base.Awake();
            googleAnalytics = GetComponent<GoogleAnalyticsV4>();
            // Starts the Google session once, when the singleton wakes.
            googleAnalytics.StartSession();
        }

        public void LogButton(string button, string origin, Platform platform = Platform.Facebook)
        {
            // Button clicks use a fixed category, with the button name as the event name, the
            // origin as the label and a value of 0.
            Log("Button_Clicked", button, origin, 0, null, platform);
        }

        public void LogScreen(string screenName, Platform platform = Platform.Facebook)
        {
            if ((platform & Platform.Google) != 0)
            {
                LogScreenGoogle(screenName);
            }
            if ((platform & Platform.Unity) != 0)
            {
                LogScreenUnity(screenName);
            }
            if ((platform & Platform.Facebook) != 0)
            {
                LogScreenFacebook(screenName);
            }
        }

        public void Log(string eventCategory, string eventName, string mainLabel, int mainValue, IDictionary<string, object> parameters = null, Platform platform = Platform.Facebook)
        {
            if ((platform & Platform.Google) != 0)
            {
                LogGoogle(eventCategory, eventName, mainLabel, mainValue);
            }

            if ((platform & Platform.Unity) != 0)
            {
                LogUnity(eventCategory, eventName, mainLabel, mainValue, parameters);
            }

            if ((platform & Platform.Facebook) != 0)
            {
                LogFacabook(eventCategory, eventName, mainLabel, mainValue, parameters);
            }
        }

        /// <summary>
        /// LogServer and LogOnboarding differ only in the last argument to Client.Event: false here
        /// and true for onboarding. Both send the screen as its enum name and the local user from
        /// GameManager.
        /// </summary>
        public void LogServer(UIManager.Screen origin, string type, List<string> parameters = null)
        {
            StartCoroutine(Client.instance.Event(GameManager.instance.localUser, origin.ToString(), type, parameters, LogServerCallback, false));
        }

        public void LogOnboarding(UIManager.Screen origin, string type, List<string> parameters = null)
        {
            StartCoroutine(Client.instance.Event(GameManager.instance.localUser, origin.ToString(), type, parameters, LogServerCallback, true));
        }

        public void SetGoogleAnalId(string id)
        {
            googleAnalytics.SetUserIDOverride(id);
        }

        // -------- SPECIFIC EVENTS -------- //

        // PURCHASE
        public void LogPurchase(string payId, float amount, string currency = null, Dictionary<string, object> parameters = null)
        {
            // Google is not on the purchase route.
            LogPurchaseUnity(payId, amount, currency);
            LogPurchaseFacabook(amount, currency, parameters);
            LogPurchaseAppsFlyer(amount, currency);
        }

        // ---------------------------------//

        private void LogServerCallback(Messages.EventPayload requestPayload, Messages.EventPayload resultPayload)
        {
            return;
        }

        private void LogScreenGoogle(string screenName)
        {
            googleAnalytics.LogScreen(screenName);
        }

        private void LogScreenUnity(string screenName)
        {
            IDictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(screenName, null);
            Analytics.CustomEvent("Screen", parameters);
        }

        private void LogScreenFacebook(string screenName)
        {
            IDictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("screenName", screenName);
            FacebookHelper.LogEvent("Screen", null, parameters as Dictionary<string, object>);
        }

        private void LogGoogle(string eventCategory, string eventName, string eventLabel, int value)
        {
            googleAnalytics.LogEvent(eventCategory, eventName, eventLabel, value);
        }

        /// <summary>
        /// Example: LogButton("Play", "Lobby") arrives here as category "Button_Clicked" with the
        /// parameters {action: "Play", Lobby: 0}. If the caller's dictionary already holds "action"
        /// or the label key, Add throws.
        /// </summary>
        private void LogUnity(string eventCategory, string eventName, string mainLabel, int mainValue, IDictionary<string, object> parameters)
        {
            if(parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }
            parameters.Add("action", eventName);
            parameters.Add(mainLabel, mainValue);
            Analytics.CustomEvent(eventCategory, parameters);
        }

        /// <summary>
        /// Shapes the parameters the same way as LogUnity. The as cast hands Facebook null when the
        /// caller's dictionary is an IDictionary that is not a Dictionary&lt;string, object&gt;.
        /// </summary>
        private void LogFacabook(string eventCategory, string eventName, string mainLabel, int mainValue, IDictionary<string, object> parameters)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }
            parameters.Add("action", eventName);
            parameters.Add(mainLabel, mainValue);
            FacebookHelper.LogEvent(eventCategory, null, parameters as Dictionary<string, object>);
        }
        
        private void LogPurchaseFacabook(float amount, string currency = null, Dictionary<string, object> parameters = null)
        {
            FacebookHelper.LogPurchase(amount, currency, parameters);
        }

        private void LogPurchaseUnity(string payId, float amount, string currency = null)
        {
            // Unity's transaction call takes a decimal, so the float amount is converted before it
            // is passed on.
            Analytics.Transaction(payId, (decimal)amount, currency);
        }

        private void LogPurchaseGoogle(string payId, float amount, string currency = null)
        {
            googleAnalytics.LogTransaction(payId, string.Empty, amount, 0.0f, 0.0f, currency);
        }

        private void LogPurchaseAppsFlyer(float amount, string currency)
        {
            // The amount is sent as text, with the quantity fixed at "1". TrackPurchaseEvent turns
            // a null or empty currency into an empty string.
            AppFlyerStartUp.TrackPurchaseEvent(currency, amount.ToString(), "1");
        }
    }
}
