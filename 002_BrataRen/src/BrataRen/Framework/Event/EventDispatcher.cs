using System.Collections.Generic;


//  Allows for Event queues to register for certain events.
namespace BrataRen.Framework.Event
{
    /// <summary>
    /// Static event dispatcher class. It allows for a <see href="EventQueue">EventQueue</see> to register for certain events.
    /// Use it to send events to the queues that registered for the events.
    /// </summary>
    public static class EventDispatcher
    {
        /// <summary>
        /// Event name to the queues registered for it; a queue can sit under several names.
        /// </summary>
        private static readonly Dictionary<string, HashSet<EventQueue>> queues = new Dictionary<string, HashSet<EventQueue>>();

        public static void Dispatch(EventBase evt)
        {
            // Events with no registered queue are dropped. A copy is walked, so a handler may
            // register or unregister queues while the event reaches them.
            if (queues.ContainsKey(evt.name))
            {
                foreach (var queue in new List<EventQueue>(queues[evt.name]))
                {
                    queue.QueueEvent(evt);
                }
            }
        }

        /// <summary>
        /// Always creates a new queue, even when the same names were registered before.
        /// </summary>
        public static EventQueue Register(params string[] eventNames)
        {
            var queue = new EventQueue(eventNames);
            foreach (var name in eventNames)
            {
                if (!queues.ContainsKey(name))
                {
                    queues.Add(name, new HashSet<EventQueue>());
                }
                queues[name].Add(queue);
            }
            return queue;
        }

        public static void Unregister(EventQueue queue)
        {
            foreach (var name in queue.eventNames)
            {
                // Throws KeyNotFoundException for a name no longer in the map; empty sets are left
                // in place.
                queues[name].Remove(queue);
            }
        }
    }
}
