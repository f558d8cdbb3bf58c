/*
 * Collects the display and scheduling settings an adapter applies to a notification, all as public
 * fields. The constructor defaults are null strings and vibration array, false flags, number 0 and
 * a MINUTE interval. The options can be cloned and printed for logging.
 */
using System;

namespace BrataRen.Framework.Notification
{
    public class NotificationOptions: ICloneable
    {
#region Public/Internal Instance Variables

        public string smallIcon;
        public string largeIcon;
        public bool autoCancel;
        public string sound;
        public string ticker;
        /// <summary>
        /// Passed to the builder unchanged; the constructor and Clone store the caller's array
        /// reference, not a copy.
        /// </summary>
        public long[] vibratePattern;
        public bool isRepeating;
        public NotificationInterval interval;
        public int number;
        public bool alertOnce;
        public string color;
        public string group;
        public string sortKey;
        #endregion Public/Internal Instance Variables

#region Initializers

        /// <summary>
        /// The defaults match how the adapter reads the fields: null strings and a zero number mean
        /// "not set" and are skipped when the notification is built.
        /// </summary>
        public NotificationOptions(string smallIcon = null, string largeIcon = null
                                        , bool autoCancel = false, string sound = null 
                                        , string ticker = null, long[] vibratePattern = null 
                                        , bool isRepeating = false 
                                        , NotificationInterval interval = NotificationInterval.MINUTE
                                        , int number = 0, bool alertOnce = false, string color = null
                                        , string group = null, string sortKey = null)
        {
            this.smallIcon = smallIcon;
            this.largeIcon = largeIcon;
            this.autoCancel = autoCancel;
            this.sound = sound;
            this.ticker = ticker;
            this.vibratePattern = vibratePattern;
            this.isRepeating = isRepeating;
            this.interval = interval;
            this.number = number;
            this.alertOnce = alertOnce;
            this.color = color;
            this.group = group;
            this.sortKey = sortKey;
        }
        #endregion Initializers

#region Public/Interface Methods

        /// <summary>
        /// Makes a shallow copy: all thirteen fields are copied one by one into a default instance.
        /// vibratePattern ends up as the same array in both objects, so editing its elements
        /// through one changes the other.
        /// </summary>
        public object Clone()
        {
            NotificationOptions notificationOptions = new NotificationOptions();

            notificationOptions.smallIcon = smallIcon;
            notificationOptions.largeIcon = largeIcon;
            notificationOptions.autoCancel = autoCancel;
            notificationOptions.sound = sound;
            notificationOptions.ticker = ticker;
            notificationOptions.vibratePattern = vibratePattern;
            notificationOptions.isRepeating = isRepeating;
            notificationOptions.interval = interval;
            notificationOptions.number = number;
            notificationOptions.alertOnce = alertOnce;
            notificationOptions.color = color;
            notificationOptions.group = group;
            notificationOptions.sortKey = sortKey;

            return notificationOptions;
        }

        public override string ToString()
        {
            // vibratePattern is flattened to a comma-separated list, so {0, 200, 100} prints as
            // "0, 200, 100"; a null array and other null fields print as empty text.
            return string.Format("NotificationOptions(smallIcon: {0}, largeIcon: {1}" 
                    + ", autoCancel: {2}, sound: {3}, ticker: {4}, vibratePattern: {5}, isRepeating: {6}"
                    + ", interval: {7}, number: {8}, alertOnce: {9}, color: {10}, group: {11}, sortKey: {12})"
                    , smallIcon, largeIcon, autoCancel, sound, ticker
                    , vibratePattern == null? null : string.Join(", ", Array.ConvertAll(vibratePattern, i => i.ToString()))
                    , isRepeating, interval, number, alertOnce, color, group, sortKey);
        }
        #endregion Public/Interface Methods
    }
}
