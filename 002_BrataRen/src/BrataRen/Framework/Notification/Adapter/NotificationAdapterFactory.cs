/*
 * Returns a new AndroidNotificationAdapter on every call, with no platform check.
 */
using UnityEngine;

namespace BrataRen.Framework.Notification.Adapter
{
    public static class NotificationAdapterFactory
    {
#region Initializers

        public static INotificationAdapter Create()
        {
            return new AndroidNotificationAdapter();
        }
        #endregion Initializers
    }
}
