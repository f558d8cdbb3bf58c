namespace BrataRen.Framework.Notification
{
    /// <summary>
    /// Local notifications by id: added, then shown (after their delay) by Notify, and cancelled.
    /// </summary>
    public interface INotification
    {
        void SetDefaultOptions(NotificationOptions options);

        NotificationOptions GetDefaultOptions();

        void Add(int id, string title, string body, long delay = 0, NotificationOptions options = null);

        void Add(NotificationData data);

        bool HasNotificationWithId(int id);

        void Notify(int id, NotificationOptions options = null);

        void Cancel(int id);

        void CancelAll();

        void ClearAll();
    }

    /// <summary>
    /// Hands notifications to the platform.
    /// </summary>
    public interface INotificationAdapter
    {
        void Notify(NotificationData data, NotificationOptions options);

        void Cancel(int id);

        void CancelAll();

        void ClearAll();
    }
}
