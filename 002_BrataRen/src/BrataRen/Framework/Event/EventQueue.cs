/*
 * Holds events for one subscriber that EventDispatcher registered for a set of event names. A
 * delivered event goes straight to the OnEvent handlers when any are attached. Otherwise it is
 * stored in arrival order until GetAll drains it.
 */
using System.Collections.Generic;
using System.Linq;


namespace BrataRen.Framework.Event
{
    /// <summary>
    /// A queue that collects events dispatched by <seealso cref="EventDispatcher"/>.
    /// Create an <see cref="EventQueue"/> with <see cref="EventDispatcher.Register(string[])"/> to collect events
    /// </summary>
    public class EventQueue
    {
        public delegate void EventHandler(EventQueue queue, EventBase evt);

        private readonly Queue<EventBase> events = new Queue<EventBase>();

        internal EventQueue(string[] eventNames)
        {
            this.eventNames = eventNames;
        }

        public int pendingCount { get { return events.Count; } }

        public string[] eventNames { get; private set; }

        public event EventHandler OnEvent;

        public void Clear()
        {
            events.Clear();
        }

        public EventBase[] GetAll()
        {
            if (pendingCount == 0)
            {
                return new EventBase[0];
            }
            // ToArray keeps arrival order, and emptying the queue means a second GetAll returns
            // only newer events.
            var eventList = events.ToArray();
            events.Clear();
            return eventList;
        }

        internal void QueueEvent(EventBase evt)
        {
            // Events that arrive while no handler is attached stay queued, and attaching a handler
            // later does not replay them.
            if (OnEvent == null)
            {
                events.Enqueue(evt);
            }
            else
            {
                OnEvent(this, evt);
            }
        }
    }
}
