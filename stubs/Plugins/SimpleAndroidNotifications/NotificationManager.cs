// Plain stand-in for the Simple Android Notifications plug-in (a device's notification service):
// scheduled notifications are kept in a list that CancelAll clears.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public class NotificationParams
	{
		public int Id;
		public TimeSpan Delay;
		public string Title;
		public string Message;
		public string Ticker;
		public bool Sound;
		public bool Vibrate;
		public bool Light;
		public NotificationIcon SmallIcon;
		public Color SmallIconColor;
		public string LargeIcon;
	}

	public static class NotificationManager
	{
		public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

		public static int SendCustom(NotificationParams notificationParams)
		{
			Scheduled.Add(notificationParams);
			return notificationParams.Id;
		}

		public static void CancelAll()
		{
			Scheduled.Clear();
		}
	}
}
