// Stand-in for the Area730 Android notifications plugin (a device service): a built notification
// that is scheduled goes into AndroidNotifications.Scheduled, where the program can show it, until it
// is cancelled; clearing removes the ones whose time has come (those the device has shown).
using System;
using System.Collections.Generic;

namespace Area730.Notifications
{
    /// <summary>
    /// Nothing here reaches Android, where the plugin posts notifications through the system. The
    /// only trace of a scheduled notification is its entry in the static Scheduled list, which
    /// replaces any entry with the same id and keeps it until it is cancelled or cleared.
    /// </summary>
    public class Notification
    {
        public int id;
        public string title, body, smallIcon, largeIcon, sound, ticker, color, group, sortKey;
        public long delay, interval;
        public long[] vibrate;
        public bool autoCancel, repeating, alertOnlyOnce;
        public int number;
        public DateTime scheduledAt;
    }

    public class NotificationBuilder
    {
        private readonly Notification n;

        public NotificationBuilder(int id, string title, string body) { n = new Notification { id = id, title = title, body = body }; }

        public NotificationBuilder setDelay(long delayMs) { n.delay = delayMs; return this; }
        public NotificationBuilder setSmallIcon(string icon) { n.smallIcon = icon; return this; }
        public NotificationBuilder setLargeIcon(string icon) { n.largeIcon = icon; return this; }
        public NotificationBuilder setAutoCancel(bool autoCancel) { n.autoCancel = autoCancel; return this; }
        public NotificationBuilder setSound(string sound) { n.sound = sound; return this; }
        public NotificationBuilder setTicker(string ticker) { n.ticker = ticker; return this; }
        public NotificationBuilder setVibrate(long[] pattern) { n.vibrate = pattern; return this; }
        public NotificationBuilder setRepeating(bool repeating) { n.repeating = repeating; return this; }
        public NotificationBuilder setInterval(long intervalMs) { n.interval = intervalMs; return this; }
        public NotificationBuilder setNumber(int number) { n.number = number; return this; }
        public NotificationBuilder setAlertOnlyOnce(bool once) { n.alertOnlyOnce = once; return this; }
        public NotificationBuilder setColor(string color) { n.color = color; return this; }
        public NotificationBuilder setGroup(string group) { n.group = group; return this; }
        public NotificationBuilder setSortKey(string sortKey) { n.sortKey = sortKey; return this; }

        public Notification build() { return n; }
    }

    public static class AndroidNotifications
    {
        public static readonly List<Notification> Scheduled = new List<Notification>();

        public static void scheduleNotification(Notification notification)
        {
            cancelNotification(notification.id);
            notification.scheduledAt = DateTime.UtcNow;
            Scheduled.Add(notification);
        }

        public static void cancelNotification(int id) { Scheduled.RemoveAll(n => n.id == id); }

        public static void cancelAll() { Scheduled.Clear(); }

        public static void clearAll() { Scheduled.RemoveAll(n => !n.repeating && n.scheduledAt.AddMilliseconds(n.delay) <= DateTime.UtcNow); }
    }
}
