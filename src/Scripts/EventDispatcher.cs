/*
 * Keeps a list of parameterless callbacks per event name; subclasses dispatch a name to call its
 * listeners in the order they were added.
 */
using System;
using System.Collections.Generic;

// ActionScript-style events: DispatchEvent calls the listeners added for the event's name.
public class EventDispatcher
{
    public const string COMPLETE = "complete";

    private Dictionary<string, List<Action>> mListeners = new Dictionary<string, List<Action>>();

    public void AddEventListener(string type, Action listener)
    {
        List<Action> list;
        if (!mListeners.TryGetValue(type, out list))
        {
            list = new List<Action>();
            mListeners[type] = list;
        }
        list.Add(listener);
    }

    protected void DispatchEvent(string type)
    {
        List<Action> list;
        if (!mListeners.TryGetValue(type, out list))
        {
            return;
        }
        // Calls a copy, so listeners added while dispatching wait for the next dispatch; a
        // listener added twice runs twice.
        Action[] current = list.ToArray();
        for (int i = 0; i < current.Length; i++)
        {
            current[i]();
        }
    }
}
