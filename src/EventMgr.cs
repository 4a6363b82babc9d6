using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void EventCallBack(object param);

/// <summary>
/// Named events between scripts, and delayed actions. The delays run as coroutines on a hidden
/// object that is kept across scene loads, so an action still runs after the scene that asked
/// for it is gone.
/// </summary>
public class EventMgr : MonoBehaviour
{
    static EventMgr mInstance = null;

    static Dictionary<string, EventCallBack> mEventHandlers = new Dictionary<string, EventCallBack>();

    public static void AddEventHandler(string eventName, EventCallBack handler)
    {
        if (mEventHandlers.ContainsKey(eventName))
        {
            mEventHandlers[eventName] += handler;
        }
        else
        {
            mEventHandlers.Add(eventName, handler);
        }
    }

    public static void RemoveEventHandler(string eventName, EventCallBack handler)
    {
        if (!mEventHandlers.ContainsKey(eventName))
        {
            return;
        }
        // Delegates compare by target and method, so a new EventCallBack of the same method
        // removes the one that was added.
        mEventHandlers[eventName] -= handler;
        if (mEventHandlers[eventName] == null)
        {
            mEventHandlers.Remove(eventName);
        }
    }

    /// <summary>
    /// Calls every handler of the event; a handler added or removed meanwhile takes effect from
    /// the next fire.
    /// </summary>
    public static void FireEvent(string eventName, object param = null)
    {
        EventCallBack handlers;
        if (mEventHandlers.TryGetValue(eventName, out handlers))
        {
            handlers(param);
        }
    }

    public static void DelayAction(Action action, float delaySeconds)
    {
        // Created on first use, and again if it was destroyed.
        if (mInstance == null)
        {
            GameObject obj = new GameObject("EventMgr");
            DontDestroyOnLoad(obj);
            mInstance = obj.AddComponent<EventMgr>();
        }
        mInstance.StartCoroutine(mInstance._DelayAction(action, delaySeconds));
    }

    IEnumerator _DelayAction(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action();
    }
}
