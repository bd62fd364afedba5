/*
 * Schedules, cancels and clears local notifications through the native plugin, and registers
 * notification types and remote pushes. While enabled, it listens for the result of remote
 * registration and sends the device token to the server client. It also logs each launch from a
 * local or remote notification to analytics, along with the current screen. The PlayerPrefs key
 * "Locals" gates scheduling, and "Push" is set to 0 when remote registration fails.
 */
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;


public class NotificationsManager : Core.Singleton<NotificationsManager>
{
	/// <summary>
	/// delay is in seconds from now, so 3600 fires an hour later. Returns the plugin's notification
	/// id for a later Cancel or Reschedule. When "Locals" is 0 it schedules nothing and returns
	/// null; an unset key counts as enabled.
	/// </summary>
	public string Schedule (long delay, string msg, string icon="icon.png", string sound="sound.wav")
	{
		if (PlayerPrefs.GetInt ("Locals", 1) == 0) {
			return default(string);
		}

		CrossPlatformNotification t_notification		= new CrossPlatformNotification ();
		t_notification.AlertBody				= msg;
		t_notification.FireDate				= System.DateTime.Now.AddSeconds (delay);
		t_notification.SoundName				= sound;

		CrossPlatformNotification.AndroidSpecificProperties _androidProperty	 = new CrossPlatformNotification.AndroidSpecificProperties ();
		_androidProperty.ContentTitle		= "Cat Raiders";
		_androidProperty.LargeIcon			= icon;
		_androidProperty.TickerText			= msg;
		t_notification.AndroidProperties	= _androidProperty;
		NPBinding.NotificationService.ScheduleLocalNotification(t_notification);

		return t_notification.GetNotificationID ();
	}

	public void Cancel(string id)
	{
		NPBinding.NotificationService.CancelLocalNotification(id);
	}

	/// <summary>
	/// Reschedules with the default icon and sound. The cancel always happens, even when Schedule
	/// then returns null because "Locals" is 0.
	/// </summary>
	public string Reschedule(string id, long delay, string msg)
	{
		Cancel (id);
		return Schedule(delay, msg);
	}

	public void RegisterForNotifications()
	{
		NotificationType _notificationTypes	= NotificationType.Badge | NotificationType.Sound | NotificationType.Alert;
        
		NPBinding.NotificationService.RegisterNotificationTypes(_notificationTypes);
	}

	public bool IsRegisteredForNotifications()
	{
		// Any enabled flag makes the value nonzero, so a single type is enough to count as
		// registered.
		return NPBinding.NotificationService.EnabledNotificationTypes() > 0;
	}

	public void RegisterForRemoteNotifications()
	{
		NPBinding.NotificationService.RegisterForRemoteNotifications();
	}

	public void UnregisterForRemoteNotifications()
	{
		NPBinding.NotificationService.UnregisterForRemoteNotifications();
	}

	/// <summary>
	/// Cancels every scheduled local notification first, then asks the plugin to clear
	/// notifications.
	/// </summary>
	public void Clear()
	{
		ClearLocals ();

		NPBinding.NotificationService.ClearNotifications();
	}

	public void ClearLocals()
    {
		NPBinding.NotificationService.CancelAllLocalNotification();
	}

    protected override void OnEnable()
    {
        base.OnEnable();
        
        NotificationService.DidFinishRegisterForRemoteNotificationEvent += OnFinishedRemoteNotificationRegistration;
        NotificationService.DidLaunchWithLocalNotificationEvent += OnLaunchWithLocalNotification;
		NotificationService.DidLaunchWithRemoteNotificationEvent += OnLaunchWithRemoteNotification;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        
        NotificationService.DidFinishRegisterForRemoteNotificationEvent -= OnFinishedRemoteNotificationRegistration;
        NotificationService.DidLaunchWithLocalNotificationEvent -= OnLaunchWithLocalNotification;
		NotificationService.DidLaunchWithRemoteNotificationEvent -= OnLaunchWithRemoteNotification;
    }

	/// <summary>
	/// Delegate method : To be called when remote notification registration is got finished.
	/// </summary>
    private void OnFinishedRemoteNotificationRegistration(string _deviceToken, string _error)
    {
        // A null error means registration succeeded. The token and this device's id are sent by a
        // coroutine on the network client, with no completion callback.
        if (_error == null)
        {
			string deviceId = Utils.NetUtil.GetDeviceId();
            Debug.Log("[PUSH] Gotta register token: " + _deviceToken);
            Debug.Log("[PUSH] Gotta register deviceId: " + deviceId);

            StartCoroutine(Core.Singleton<Network.Client>.instance.RegisterToken(_deviceToken, deviceId, null));
        }
        else
        {
			// Records that push is off and saves it at once.
			PlayerPrefs.SetInt("Push", 0);
			PlayerPrefs.Save();

            Debug.LogError("[PUSH] " + _error);
        }
    }

	private void OnLaunchWithLocalNotification(CrossPlatformNotification _notification)
    {
        // The payload order is id, body, fire date. Both launch handlers send the same fields,
        // under different event names.
        List<string> appendList = new List<string>();
        appendList.Add(_notification.GetNotificationID());
        appendList.Add(_notification.AlertBody);
        appendList.Add(_notification.FireDate.ToString());

        Metrics.AnalyticsHelper.instance.LogServer(UI.UIManager.instance.CurrentScreen, "Start_With_Local", appendList);
    }

	private void OnLaunchWithRemoteNotification(CrossPlatformNotification _notification)
    {
        List<string> appendList = new List<string>();
        appendList.Add(_notification.GetNotificationID());
        appendList.Add(_notification.AlertBody);
        appendList.Add(_notification.FireDate.ToString());

        Metrics.AnalyticsHelper.instance.LogServer(UI.UIManager.instance.CurrentScreen, "Start_With_Push", appendList);
    }

}
