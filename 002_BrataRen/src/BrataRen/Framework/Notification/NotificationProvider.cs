/*
 * Exposes the notification API as a service that works only after a successful start. Awake
 * creates a Notification with the factory adapter. Start reads optional default options and a
 * preset array of notifications from the shared Context, and only then marks the provider ready.
 * Until then, every call logs a warning and does nothing, returning null or false where a value is
 * expected.
 */
using BrataRen.Framework.Context;
using BrataRen.Framework.Notification;
using BrataRen.Framework.Services;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Notification
{
	public class NotificationProvider : IProvider, INotification
	{
#region Properties

        public bool isReady { get; internal set; }
        #endregion Properties

#region Initializers
        
		public NotificationProvider()
		{
		}
        #endregion Initializers

#region Public/Interface Methods

        public void Awake()
        {
			// Must run before Start, because InitWithContext calls into this instance without a
			// null check.
			this.notification = new Notification();
        }

		public void Start()
		{
			InitWithContext();
		}

		public void Destroy()
		{
		}

		public void Notify(int id, NotificationOptions options = null)
		{
			if (CheckIsReady())
			{
				notification.Notify(id, options);
			}
		}

		public void Cancel(int id)
		{
			if (CheckIsReady())
			{
				notification.Cancel(id);
			}
		}

		public void CancelAll()
		{
			if (CheckIsReady())
			{
				notification.CancelAll();
			}
		}

		public void ClearAll()
		{
			if (CheckIsReady())
			{
				notification.ClearAll();
			}
		}

		public void SetDefaultOptions(NotificationOptions options)
		{
			if (CheckIsReady())
			{
				notification.SetDefaultOptions(options);
			}
		}

		public NotificationOptions GetDefaultOptions()
		{
			if (!CheckIsReady())
			{
				return null;
			}
			
			return notification.GetDefaultOptions();
		}

		public void Add(int id, string title, string body, long delay = 0, 
				NotificationOptions options = null)
		{
			if (CheckIsReady())
			{
				notification.Add(id, title, body, delay, options);
			}
		}

		public void Add(NotificationData data)
		{
			if (CheckIsReady())
			{
				notification.Add(data);
			}
		}

		public bool HasNotificationWithId(int id)
		{
			if (!CheckIsReady())
			{
				return false;
			}
			
			return notification.HasNotificationWithId(id);
		}
        #endregion Public/Interface Methods

#region Private/Internal Methods

        private Notification notification;
        private LogWriter logger = GGLogger.GetLogWriter("NotificationService");

        /// <summary>
        /// Guarding on isReady also covers calls made before Awake, when notification is still
        /// null.
        /// </summary>
        private bool CheckIsReady()
		{
			if (!isReady)
			{
				logger.Warning(string.Format("NotificationService is not ready. Please check your configuration."));
				return false;
			}
			return true;
		}

		private void InitWithContext()
		{
	        Context.Context context = Context.Context.GetInstance();
			// Without this context the provider stays not ready, since Start is the only place
			// isReady is set.
			if (!context.HasContext(NotificationServiceConstants.CONTEXT_NAME))
			{
				logger.Critical(string.Format("Context does not have {0}. So we won't " 
						+ "be able to use NotificationService.", NotificationServiceConstants.CONTEXT_NAME));
			}
			else
			{
				if (context.ContainsData(NotificationServiceConstants.CONTEXT_NAME, 
						NotificationServiceConstants.DEFAULT_OPTIONS))
				{
					// The stored default options must be a NotificationOptions and the
					// notifications value a NotificationData array; any other type throws
					// InvalidCastException.
					notification.SetDefaultOptions((NotificationOptions)context.GetData(
							NotificationServiceConstants.CONTEXT_NAME, 
							NotificationServiceConstants.DEFAULT_OPTIONS));
				}
				if (context.ContainsData(NotificationServiceConstants.CONTEXT_NAME, 
						NotificationServiceConstants.NOTIFICATIONS))
				{
					NotificationData[] datas = (NotificationData[])context.GetData(NotificationServiceConstants.CONTEXT_NAME, 
							NotificationServiceConstants.NOTIFICATIONS);
					// A duplicate id in the array makes Add throw, which skips the isReady
					// assignment and leaves the provider unusable.
					for (int i = 0; i < datas.Length; i++)
					{
						notification.Add(datas[i]);
					}
				}

				isReady = true;
			}
		}
        #endregion Private/Internal Methods
    }

    /// <summary>
    /// Key names the Context uses for this service's settings: the context name and the data keys
    /// for the notifications array and the default options.
    /// </summary>
    public static class NotificationServiceConstants
    {
#region Properties

        public static readonly string CONTEXT_NAME = "NotificationContext";
        public static readonly string NOTIFICATIONS = "Notifications";
        public static readonly string DEFAULT_OPTIONS = "NotificationOptions";
        #endregion Properties
    }
}
