/*
 * Plain holder of one notification's content: id, title, body, delay and optional per-notification
 * options that override the defaults when it is sent. Only id is protected; it can be set only
 * from inside the assembly.
 */
namespace BrataRen.Framework.Notification
{
	public class NotificationData
	{
#region Properties

	    public int id { get; internal set; }
        #endregion Properties

#region Public/Internal Instance Variables

        public string title;
        public string body;
        public long delay;
        public NotificationOptions options;
        #endregion Public/Internal Instance Variables

#region Initializers

        public NotificationData(int id, string title, string body, long delay = 0
								, NotificationOptions options = null)
		{
	        this.id = id;
            this.title = title;
            this.body = body;
            this.delay = delay;
            this.options = options;
		}
        #endregion Initializers
        
#region Public/Interface Methods

        /// <summary>
        /// options is formatted through NotificationOptions.ToString, and a null field prints as
        /// empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("NotificationData(id: {0}, title: {1}, body: {2}, delay: {3}, options: {4})"
                                                    , id, title, body, delay, options);
        }
        #endregion Public/Interface Methods
    }
}
