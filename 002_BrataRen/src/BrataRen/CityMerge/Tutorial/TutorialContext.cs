/*
 * Keeps the set of named triggers that tutorials share and notifies subscribers whenever a name is
 * added or removed.
 */
using System.Collections.Generic;

namespace BrataRen.CityMerge.Tutorial
{
    public class TutorialContext
    {
        public readonly HashSet<string> activeTriggers = new HashSet<string>();

        public delegate void UpdateHandler(string triggerName);
        public event UpdateHandler OnTriggerAdd, OnTriggerRemove;

        public bool HasTrigger(string triggerName)
        {
            return activeTriggers.Contains(triggerName);
        }

        public void AddTrigger(string triggerName)
        {
            // The event fires even when the name was already present, so a duplicate leaves the
            // set unchanged but still notifies listeners.
            activeTriggers.Add(triggerName);

            if (OnTriggerAdd != null)
            {
                OnTriggerAdd(triggerName);
            }
        }

        public void RemoveTrigger(string triggerName)
        {
            // Likewise, OnTriggerRemove fires even when the name was absent.
            activeTriggers.Remove(triggerName);

            if (OnTriggerRemove != null)
            {
                OnTriggerRemove(triggerName);
            }
        }

    }
}
