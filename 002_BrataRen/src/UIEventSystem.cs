/*
 * Routes UI events by string name. Listeners register against a name, and UIEventSystem keeps one
 * UIEvent per name in a dictionary. SendEvent wraps a sender and a payload in a UIEventData and
 * invokes that name's listeners. Receivers read the fields through typed getters that cast or
 * convert them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

public class UIEventData
{
    public object sender;
    public object value;

    /// <summary>
    /// Returns the object as is when it is already a T. A null gives default(T), so 0 for value
    /// types. Otherwise Convert.ChangeType is used: an int 5 read as float gives 5f. Only
    /// InvalidCastException is rewrapped with a message, so a FormatException, for example from
    /// "abc" read as int, passes through.
    /// </summary>
    private T TryConvert<T>(object target)
    {
        if (target is T)
        {
            return (T)target;
        }

        try
        {
            if (target == null)
            {
                return default(T);
            }
            else
            {
                return (T)Convert.ChangeType(target, typeof(T));
            }

        }
        catch (InvalidCastException)
        {
            throw new InvalidCastException(string.Format("Can't cast value '{0}' of event to type '{1}'", target, typeof(T)));
        }
    }

    public T GetSender<T>()
    {
        return TryConvert<T>(sender);
    }

    public T GetValue<T>()
    {
        return TryConvert<T>(value);
    }
}

public class UIEvent : UnityEvent<UIEventData> { };

public class UIEventSystem : MonoBehaviour
{
    Dictionary<string, UIEvent> eventDictionary = new Dictionary<string, UIEvent>();

    public void RegisterListener(string eventName, UnityAction<UIEventData> listener)
    {
        UIEvent thisEvent = null;
        // The first registration for a name creates its UIEvent. Later registrations add to that
        // same event.
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new UIEvent();
            thisEvent.AddListener(listener);
            eventDictionary.Add(eventName, thisEvent);
        }
    }

    public void DeregisterListener(string eventName, UnityAction<UIEventData> listener)
    {
        UIEvent thisEvent = null;
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            // The entry stays in the dictionary even after its last listener is removed. An
            // unknown name is ignored.
            thisEvent.RemoveListener(listener);
        }
    }

    public void SendEvent(string eventName, object senderObj, object payload)
    {
        UIEvent thisEvent = null;
        // No UIEventData is created, and nothing happens, when no listener was ever registered
        // under the name.
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            var eventData = new UIEventData() { sender = senderObj, value = payload };
            thisEvent.Invoke(eventData);
        }
    }
}
