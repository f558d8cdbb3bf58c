/*
 * Maps each event key of type T to a list of handlers that all take the same parameter dictionary.
 * RegisterEvent and RemoveEvent edit the lists, and OnEvent calls every handler bound to a key in
 * the order they were registered.
 */
using System.Collections.Generic;
using System;

namespace BrataRen.Framework.Bridge {
    internal class EventDispatcher <T> {
        #region Attributes

        private readonly Dictionary <T, List <Action <Dictionary <string, object>>>> _eventBindings = new Dictionary <T, List <Action <Dictionary <string,object>>>> ();

        #endregion
        #region Interface Implementations

        public void OnEvent (T anEvent, Dictionary <string,object> parameters) {
            if (_eventBindings.ContainsKey (anEvent)) {
                // Iterates a copy, so a handler that registers or removes handlers for this key
                // changes only the stored list, and this loop goes on over the old one.
                List <Action <Dictionary <string,object>>> eventList = new List<Action<Dictionary<string, object>>> (_eventBindings [anEvent]);

                for (int i = 0; i < eventList.Count; i++) {
                    eventList [i] (parameters);
                }
            }
        }

        public void RegisterEvent (T anEvent, Action <Dictionary <string,object>> action) {
            if (!_eventBindings.ContainsKey (anEvent)) {
                _eventBindings.Add (anEvent, new List <Action <Dictionary <string,object>>> ());
            }

            // An action already bound to this key is not added a second time.
            if (!_eventBindings [anEvent].Contains (action)) {
                _eventBindings [anEvent].Add (action);
            }
        }

        public void RemoveEvent (T anEvent, Action <Dictionary<string, object>> action) {
            if (_eventBindings.ContainsKey (anEvent) && _eventBindings [anEvent].Contains (action)) {
                _eventBindings [anEvent].Remove (action);
            }
        }

        #endregion
    }
}
