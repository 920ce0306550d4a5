// Stand-in for Unity's mobile notifications package (Unity.Notifications.Android): it keeps the
// channels and the scheduled notifications and prints each one sent.
using System;
using System.Collections.Generic;

namespace Unity.Notifications.Android
{
	public enum Importance
	{
		None,
		Low,
		Default,
		High,
	}

	public struct AndroidNotificationChannel
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public Importance Importance { get; set; }
	}

	public struct AndroidNotification
	{
		public string Title { get; set; }
		public string Text { get; set; }
		public DateTime FireTime { get; set; }
		public TimeSpan? RepeatInterval { get; set; }
	}

	public static class AndroidNotificationCenter
	{
		private static readonly Dictionary<string, AndroidNotificationChannel> channels = new Dictionary<string, AndroidNotificationChannel>();
		private static readonly List<AndroidNotification> scheduled = new List<AndroidNotification>();

		public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
		{
			channels[channel.Id] = channel;
		}

		/// <summary>Schedules the notification and prints it with the number now scheduled.</summary>
		public static int SendNotification(AndroidNotification notification, string channelId)
		{
			scheduled.Add(notification);
			Console.WriteLine("notification on " + channelId + ": \"" + notification.Title + "\" \"" + notification.Text + "\" at "
				+ notification.FireTime.ToString("yyyy-MM-dd HH:mm dddd", System.Globalization.CultureInfo.InvariantCulture) + ", repeats every " + notification.RepeatInterval
				+ " (" + scheduled.Count + " scheduled)");
			return scheduled.Count;
		}

		public static void CancelAllNotifications()
		{
			CancelAllDisplayedNotifications();
			CancelAllScheduledNotifications();
		}

		/// <summary>
		/// Empty in this stub, unlike the package, which removes the notifications already on
		/// display.
		/// </summary>
		public static void CancelAllDisplayedNotifications()
		{
		}

		public static void CancelAllScheduledNotifications()
		{
			scheduled.Clear();
		}
	}
}
