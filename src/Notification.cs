/*
 * Schedules a repeating weekly Android reminder on a dedicated high-importance channel. It runs
 * once when the component starts. Clearing all earlier notifications before sending leaves only
 * the newly scheduled one.
 */
using System;
using Unity.Notifications.Android;
using UnityEngine;

public class Notification : MonoBehaviour
{
    void Start()
    {
        var channel = new AndroidNotificationChannel()
        {
            Id = "MarimbaChannel",
            Name = "Marimba Channel",
            Importance = Importance.High,
            Description = "Don't miss Marimba Real",
        };
        AndroidNotificationCenter.RegisterNotificationChannel(channel);
        var notification = new AndroidNotification();
        notification.Title = "Hello Weekend";
        notification.Text = "Don't miss Marimba Real";
        notification.RepeatInterval = new TimeSpan(7, 0, 0, 0);
        // Counts the days to the next Saturday (DayOfWeek 6). For example, on Wednesday (3), (6 -
        // 3 + 7) % 7 = 3. On Saturday itself the result is 0, which is bumped to 7, so the first
        // reminder always falls on a later day.
        int offset = ((6 - (int)DateTime.Today.DayOfWeek + 7) % 7);
        if (offset == 0)
            offset = 7;
        DateTime date = DateTime.Today.AddDays(offset);
        TimeSpan time = new TimeSpan(20, 0, 0);
        // Sets the fire time to 20:00 on that day.
        date = date.Date + time;
        notification.FireTime = date;
        AndroidNotificationCenter.CancelAllNotifications();
        AndroidNotificationCenter.CancelAllDisplayedNotifications();
        AndroidNotificationCenter.CancelAllScheduledNotifications();
        AndroidNotificationCenter.SendNotification(notification, "MarimbaChannel");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
