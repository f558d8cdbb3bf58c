/*
 * Keeps NotificationData entries registered by id and schedules them through an adapter on
 * request. Options are resolved when Notify runs: the argument, else the data's own options, else
 * the current defaults. Cancel, CancelAll and ClearAll go straight to the adapter and do not touch
 * the registry.
 */
using BrataRen.Framework.Notification.Adapter;
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Notification
{
    public class Notification : INotification
    {
#region Initializers

        public Notification(NotificationOptions options = null, INotificationAdapter adapter = null)
        {
            // A missing adapter falls back to the factory; the null check fires only if that
            // factory returns null.
            notificationAdapter = (adapter != null) ? adapter : NotificationAdapterFactory.Create();
            if (notificationAdapter == null)
            {
                throw new ArgumentNullException("adapter");
            }

            // If no options are given, the defaults are a fresh NotificationOptions with
            // autoCancel true and every other field at its constructor default.
            defaultOptions = (options != null) ? options : new NotificationOptions(autoCancel: true);
            notificationDataDict = new Dictionary<int, NotificationData>();
        }
        #endregion Initializers

#region Public/Interface Methods

        public void SetDefaultOptions(NotificationOptions options)
        {
            defaultOptions = options;
        }

        public NotificationOptions GetDefaultOptions()
        {
            return defaultOptions;
        }

        public void Add(int id, string title, string body, long delay = 0, 
                        NotificationOptions options = null)
        {
            // Ids are unique: registering an id twice throws, even after the first was cancelled,
            // because nothing removes entries.
            if (HasNotificationWithId(id))
            {
                throw new Exception("Notification Id is exists with given id: " + id);
            }

            notificationDataDict[id] = new NotificationData(id, title, body, delay, options);
        }

        public void Add(NotificationData data)
        {
            // A null data throws a NullReferenceException here.
            if (HasNotificationWithId(data.id))
            {
                throw new Exception("Notification Id is exists with given id: " + data.id);
            }

            notificationDataDict[data.id] = data;
        }

        public bool HasNotificationWithId(int id)
        {
            return notificationDataDict.ContainsKey(id);
        }

        public void Notify(int id, NotificationOptions options = null)
        {
            if (!HasNotificationWithId(id))
            {
                throw new Exception("Notification Id is NOT added with given id: " + id);
            }

            NotificationData data = notificationDataDict[id];

            if (options == null)
            {
                options = data.options;
            }

            // If SetDefaultOptions was given null, options can still be null here, and the adapter
            // then applies no options at all.
            if (options == null)
            {
                options = defaultOptions;
            }

            notificationAdapter.Notify(data, options);
        }

        public void Cancel(int id)
        {
            notificationAdapter.Cancel(id);
        }

        public void CancelAll()
        {
            notificationAdapter.CancelAll();
        }

        public void ClearAll()
        {
            notificationAdapter.ClearAll();
        }
        #endregion Public/Interface Methods

#region Private/Internal Methods

        private NotificationOptions defaultOptions;
        private Dictionary<int, NotificationData> notificationDataDict;
        private INotificationAdapter notificationAdapter;
        #endregion Private/Internal Methods
    }
}
