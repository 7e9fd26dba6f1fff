using UnityEngine;
using UniRx;
using Prime31;

public class NotificationsManager : SynoNix.Singleton<NotificationsManager>
{
	[System.Serializable]
	public struct NotificationData
	{
		/// <summary>
		/// Delay from scheduling time, in seconds.
		/// </summary>
		public int TimeInSeconds;
		/// <summary>
		/// Base key; _TITLE, _SUBTITLE and _DESCRIPTION are appended to it.
		/// </summary>
		public string LocaKey;
	}

	[SerializeField] private NotificationData nextDayNotificationInfos = default(NotificationData);
	[SerializeField] private NotificationData nextWeekNotificationInfos = default(NotificationData);

	private BoolReactiveProperty notificationsAreEnabled = new BoolReactiveProperty(true);

	public BoolReactiveProperty NotificationsAreEnabled
	{
		get
		{
			return notificationsAreEnabled;
		}
	}

	protected void Start()
	{
		Initialize();

		// We need to do that in case the app has never been executed
		notificationsAreEnabled.Value = 	SaveManager.Instance.GetBool("LocalNotifications", true);

		// Subscribing emits the current value at once, so notifications are cleared and
		// rescheduled on every start.
		notificationsAreEnabled.Subscribe(ToggleNotifications);
	}

	private void Initialize()
	{
		EtceteraAndroid.setAlertDialogTheme(16974374);

		EtceteraAndroid.checkForNotifications();
	}

	private void ToggleNotifications(bool are_enabled)
	{
		SaveManager.Instance.SetBool("LocalNotifications", are_enabled);

		// Clearing first keeps a toggle from leaving duplicate scheduled notifications.
		ClearLocalNotifications();

		if (are_enabled)
		{
			ScheduleLocalNotification("NextDayNotificationIndex", nextDayNotificationInfos);
			ScheduleLocalNotification("NextWeekNotificationIndex", nextWeekNotificationInfos);
		}
	}

	private void ClearLocalNotifications()
	{
		// cancel all local notifications we might have
		EtceteraAndroid.cancelAllNotifications();

		if (SaveManager.Instance.HasKey("NextDayNotificationIndex"))
		{
			int notificationIndex = SaveManager.Instance.GetInt("NextDayNotificationIndex");
			EtceteraAndroid.cancelNotification(notificationIndex);
			Debug.Log("LocalNotification : Unregister NextDayNotificationIndex - " + notificationIndex);
		}
		else
		{
			Debug.Log("LocalNotification : No index for NextDayNotificationIndex");
		}

		if (SaveManager.Instance.HasKey("NextWeekNotificationIndex"))
		{
			int notificationIndex = SaveManager.Instance.GetInt("NextWeekNotificationIndex");
			EtceteraAndroid.cancelNotification(notificationIndex);
			Debug.Log("LocalNotification : Unregister NextWeekNotificationIndex - " + notificationIndex);
		}
		else
		{
			Debug.Log("LocalNotification : No index for NextWeekNotificationIndex");
		}
	}

	private void ScheduleLocalNotification(string notification_key, NotificationData notification_data)
	{
		AndroidNotificationConfiguration notification = new AndroidNotificationConfiguration(
			notification_data.TimeInSeconds,
			LocalizationManager.Instance.GetText(notification_data.LocaKey + "_TITLE"),
			LocalizationManager.Instance.GetText(notification_data.LocaKey + "_SUBTITLE"),
			LocalizationManager.Instance.GetText(notification_data.LocaKey + "_DESCRIPTION"))
		{
			smallIcon = "small_icon",
			largeIcon = "large_icon"
		};

		// schedule the notification and keep track of it's unique id in case you want to cancel it later. Cancellation can be
		// based on the id returned by scheduleNotification as shown below or you can cancel with a match on the identifier you pass to AndroidNotificationConfiguration.
		int notificationIndex = EtceteraAndroid.scheduleNotification(notification);

		// The id is saved so the next ClearLocalNotifications can cancel this notification.
		SaveManager.Instance.SetInt(notification_key, notificationIndex);

		Debug.Log("LocalNotification : Scheduled " + notification_key + " -> " + notificationIndex + " - " + notification.secondsFromNow);
	}
}
