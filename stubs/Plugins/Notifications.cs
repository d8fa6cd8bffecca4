// Stand-in for Unity's iOS local notifications: the scheduled list is kept and logged; nothing is
// shown.
using System;
using System.Collections.Generic;

namespace UnityEngine.iOS
{
    /// <summary>
    /// Holds only fireDate and alertBody, unlike Unity's LocalNotification, which also has
    /// soundName, repeatInterval and more.
    /// </summary>
    public class LocalNotification
    {
        public DateTime fireDate;
        public string alertBody;
    }

    public static class NotificationServices
    {
        static List<LocalNotification> scheduled = new List<LocalNotification>();

        public static LocalNotification[] scheduledLocalNotifications
        {
            get { return scheduled.ToArray(); }
        }

        public static void ScheduleLocalNotification(LocalNotification notification)
        {
            scheduled.Add(notification);
            Debug.Log("Notification at " + notification.fireDate.ToString("yyyy-MM-dd HH:mm") + ": " + notification.alertBody);
        }

        public static void CancelAllLocalNotifications()
        {
            scheduled.Clear();
            Debug.Log("Notifications cancelled");
        }
    }
}
