//  The main object for transmitting data.
namespace BrataRen.Framework.Event
{
    /// <summary>
    /// Base event class.
    /// </summary>
    public abstract class EventBase
    {
        /// <summary>
        /// The name is the key used by EventDispatcher to route the event.
        /// </summary>
        protected EventBase(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }
    }
}
