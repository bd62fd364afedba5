// Stand-in for the VoxelBusters notification service: scheduled local notifications are kept in a
// list with generated ids; remote registration raises its event a frame later with a generated token.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	[Flags]
	public enum NotificationType
	{
		None = 0,
		Badge = 1,
		Sound = 2,
		Alert = 4
	}

	public delegate void RegisterForRemoteNotificationCompletion(string _deviceToken, string _error);
	public delegate void ReceivedNotificationResponse(CrossPlatformNotification _notification);

	public class CrossPlatformNotification
	{
		public class AndroidSpecificProperties
		{
			public string ContentTitle { get; set; }
			public string LargeIcon { get; set; }
			public string TickerText { get; set; }
		}

		internal string m_ID;

		public string AlertBody { get; set; }
		public DateTime FireDate { get; set; }
		public string SoundName { get; set; }
		public AndroidSpecificProperties AndroidProperties { get; set; }

		// Null until the notification is scheduled.
		public string GetNotificationID()
		{
			return m_ID;
		}
	}

	public class NotificationService : MonoBehaviour
	{
		public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;
		// Never raised: the game is not launched from a notification here.
		public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;
		public static event ReceivedNotificationResponse DidLaunchWithRemoteNotificationEvent;

		public readonly List<CrossPlatformNotification> scheduledNotifications = new List<CrossPlatformNotification>();
		public string remoteNotificationToken;
		// Set only by a test: the error that remote registration reports instead of a token.
		public string remoteRegistrationError;

		NotificationType m_EnabledTypes = NotificationType.None;

		public virtual void RegisterNotificationTypes(NotificationType _notificationTypes)
		{
			m_EnabledTypes = _notificationTypes;
		}

		public virtual NotificationType EnabledNotificationTypes()
		{
			return m_EnabledTypes;
		}

		public virtual string ScheduleLocalNotification(CrossPlatformNotification _notification)
		{
			_notification.m_ID = Guid.NewGuid().ToString("N").Substring(0, 12);
			scheduledNotifications.Add(_notification);
			Debug.Log("Local notification " + _notification.m_ID + " at " + _notification.FireDate + ": " + _notification.AlertBody);
			return _notification.m_ID;
		}

		public virtual void CancelLocalNotification(string _notificationID)
		{
			scheduledNotifications.RemoveAll(notification => notification.m_ID == _notificationID);
		}

		public virtual void CancelAllLocalNotification()
		{
			scheduledNotifications.Clear();
		}

		// Nothing is ever delivered here, so there is nothing to clear.
		public virtual void ClearNotifications()
		{
		}

		// The device answers on a later frame, as the operating system does.
		public virtual void RegisterForRemoteNotifications()
		{
			StartCoroutine(FinishRemoteRegistration());
		}

		IEnumerator FinishRemoteRegistration()
		{
			yield return null;
			string error = remoteRegistrationError;
			remoteNotificationToken = error == null ? Guid.NewGuid().ToString("N") : null;
			if (DidFinishRegisterForRemoteNotificationEvent != null)
				DidFinishRegisterForRemoteNotificationEvent(remoteNotificationToken, error);
		}

		public virtual void UnregisterForRemoteNotifications()
		{
			remoteNotificationToken = null;
		}
	}
}
