/*
 * Translates a NotificationData and optional NotificationOptions into an Area730
 * NotificationBuilder. It then schedules, cancels or clears notifications through the static
 * AndroidNotifications API and logs each action at debug level. Optional fields are applied only
 * when present, so null strings and non-positive numbers leave the builder's own defaults in
 * place.
 */
using Area730.Notifications;
using BrataRen.Framework.Logger;
using System;

namespace BrataRen.Framework.Notification.Adapter
{
    public class AndroidNotificationAdapter : INotificationAdapter
    {
#region Initializers

        public AndroidNotificationAdapter()
        {
        }
        #endregion Initializers

#region Public/Interface Methods

        public void Notify(NotificationData data, NotificationOptions options)
        {
            // A new builder is created on each call from id, title and body, so nothing carries
            // over between notifications.
            NotificationBuilder builder = new NotificationBuilder(data.id, data.title, data.body);
            
            // A delay of 0 or less is not passed on, which leaves the builder's default timing.
            if (data.delay > 0)
            {
                builder.setDelay(data.delay);
            }
            
            // With null options, only id, title, body and delay reach the builder.
            if (options != null)
            {
                if (options.smallIcon != null)
                {
                    builder.setSmallIcon(options.smallIcon);
                }
                if (options.largeIcon != null)
                {
                    builder.setLargeIcon(options.largeIcon);
                }

                // autoCancel, isRepeating and alertOnce are booleans and are always applied,
                // unlike the nullable fields around them.
                builder.setAutoCancel(options.autoCancel);

                if (options.sound != null)
                {
                    builder.setSound(options.sound);
                }
                if (options.ticker != null)
                {
                    builder.setTicker(options.ticker);
                }
                if (options.vibratePattern != null)
                {
                    builder.setVibrate(options.vibratePattern);
                }
                
                builder.setRepeating(options.isRepeating);
                
                // Converts the interval to milliseconds, for example HOUR gives 3,600,000. MONTH
                // is a fixed 30 days, YEAR a fixed 365 days, and any value without a case leaves
                // 0. The interval is set even when isRepeating is false.
                long interval = 0;
                switch (options.interval)
                {
                    case NotificationInterval.MINUTE:
                        interval = (long)TimeSpan.FromMinutes(1).TotalMilliseconds;
                        break;
                    case NotificationInterval.HOUR:
                        interval = (long)TimeSpan.FromHours(1).TotalMilliseconds;
                        break;
                    case NotificationInterval.DAY:
                        interval = (long)TimeSpan.FromDays(1).TotalMilliseconds;
                        break;
                    case NotificationInterval.MONTH:
                        interval = (long)TimeSpan.FromDays(30).TotalMilliseconds;
                        break;
                    case NotificationInterval.YEAR:
                        interval = (long)TimeSpan.FromDays(365).TotalMilliseconds;
                        break;
                }
                builder.setInterval(interval);

                // number is applied only when positive, so 0 leaves the builder default.
                if (options.number > 0)
                {
                    builder.setNumber(options.number);
                }

                builder.setAlertOnlyOnce(options.alertOnce);

                if (options.color != null)
                {
                    builder.setColor(options.color);
                }

                if (options.group != null)
                {
                    builder.setGroup(options.group);
                }

                if (options.sortKey != null)
                {
                    builder.setSortKey(options.sortKey);
                }
            }

            logger.Debug("Notifying notification with id: " + data.id);
            AndroidNotifications.scheduleNotification(builder.build());
        }

        public void Cancel(int id)
        {
            logger.Debug("Cancelling notification with id: " + id);
            AndroidNotifications.cancelNotification(id);
        }

        public void CancelAll()
        {
            logger.Debug("Cancelling all notifications.");
            AndroidNotifications.cancelAll();
        }

        public void ClearAll()
        {
            logger.Debug("Clearing all notifications.");
            AndroidNotifications.clearAll();
        }
        #endregion Public/Interface Methods

#region Private/Internal Methods

        /// <summary>
        /// Each adapter instance gets its own writer for this category when the instance is
        /// created.
        /// </summary>
        private LogWriter logger = GGLogger.GetLogWriter("NotificationService.Adapter.Android");
        #endregion Private/Internal Methods
    }
}
