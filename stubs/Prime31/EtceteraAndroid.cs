// Stand-in for Prime31 Etcetera's Android local notifications: a device that records scheduled and cancelled notifications and hands out increasing ids.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public string smallIcon;
		public string largeIcon;

		public AndroidNotificationConfiguration(long seconds_from_now, string title, string subtitle, string ticker_text)
		{
			this.secondsFromNow = seconds_from_now;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = ticker_text;
		}
	}

	public static class EtceteraAndroid
	{
		public static readonly Dictionary<int, AndroidNotificationConfiguration> ScheduledNotifications = new Dictionary<int, AndroidNotificationConfiguration>();
		public static readonly List<int> CancelledIds = new List<int>();
		public static int AlertDialogTheme;
		private static int lastId;

		static EtceteraAndroid()
		{
			EngineLoop.OnReset += () =>
			{
				ScheduledNotifications.Clear();
				CancelledIds.Clear();
				AlertDialogTheme = 0;
				lastId = 0;
			};
		}

		public static void setAlertDialogTheme(int theme)
		{
			AlertDialogTheme = theme;
		}

		public static void checkForNotifications()
		{
		}

		/// <summary>
		/// This only stores the configuration under the next id and shows nothing, unlike the
		/// plugin on a device, which posts a real Android notification.
		/// </summary>
		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			ScheduledNotifications[++lastId] = config;
			return lastId;
		}

		public static void cancelNotification(int notification_id)
		{
			ScheduledNotifications.Remove(notification_id);
			CancelledIds.Add(notification_id);
		}

		public static void cancelAllNotifications()
		{
			CancelledIds.AddRange(ScheduledNotifications.Keys);
			ScheduledNotifications.Clear();
		}
	}
}
