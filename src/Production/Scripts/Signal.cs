/*
 * AddListener and OneShot wrap each delegate in a Listener stored in a per-SigType list, created
 * on first use. Send packs its arguments into an object array for Dispatch, which walks a snapshot
 * of that list and hands each delegate to Invoke. Invoke calls Callback delegates directly and
 * matches other delegates' parameters by reflection, converting primitive and enum arguments where
 * needed. A listener whose parameters don't fit is logged as an error and skipped, while the rest
 * still run.
 */
using System;
using System.Collections.Generic;

// The game's event bus: listeners are kept per SigType and called in the order they were added.
// A listener for a signal sent with arguments gets them when its parameters fit them; a Callback gets none.
public static class Signal
{
    private class Listener
    {
        /// <summary>
        /// Once marks a OneShot listener, which is removed from its list just before it is called.
        /// </summary>
        public Delegate Handler;
        public bool Once;
    }

    private static Dictionary<SigType, List<Listener>> mListeners = new Dictionary<SigType, List<Listener>>();

    public static bool Initialize()
    {
        Logger.Log("Signal System Init.", 1, LogTag.Init);
        return true;
    }

    #region Listeners

    public static void AddListener(SigType type, Callback handler, bool unique = false)
    {
        Add(type, handler, unique, false);
    }

    public static void AddListener<T>(SigType type, Action<T> handler, bool unique = false)
    {
        Add(type, handler, unique, false);
    }

    public static void AddListener<T1, T2>(SigType type, Action<T1, T2> handler, bool unique = false)
    {
        Add(type, handler, unique, false);
    }

    // Called once, at the next Send of the signal, then removed.
    public static void OneShot(SigType type, Callback handler, bool unique = false)
    {
        Add(type, handler, unique, true);
    }

    public static void RemoveListener(SigType type, Callback handler)
    {
        Remove(type, handler);
    }

    public static void RemoveListener<T>(SigType type, Action<T> handler)
    {
        Remove(type, handler);
    }

    public static void RemoveListener<T1, T2>(SigType type, Action<T1, T2> handler)
    {
        Remove(type, handler);
    }

    /// <summary>
    /// With unique set, a delegate equal to one already listed (same target and method) is not
    /// added again; without it, duplicates are each called on every Send.
    /// </summary>
    private static void Add(SigType type, Delegate handler, bool unique, bool once)
    {
        if (handler == null)
        {
            return;
        }
        List<Listener> list;
        if (!mListeners.TryGetValue(type, out list))
        {
            list = new List<Listener>();
            mListeners[type] = list;
        }
        if (unique)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Handler.Equals(handler))
                {
                    return;
                }
            }
        }
        Listener listener = new Listener();
        listener.Handler = handler;
        listener.Once = once;
        list.Add(listener);
    }

    private static void Remove(SigType type, Delegate handler)
    {
        List<Listener> list;
        if (handler == null || !mListeners.TryGetValue(type, out list))
        {
            return;
        }
        // Walks backwards so RemoveAt does not skip the next entry; every equal delegate goes,
        // OneShot ones included.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i].Handler.Equals(handler))
            {
                list.RemoveAt(i);
            }
        }
    }

    #endregion

    #region Send

    public static void Send(SigType type)
    {
        Dispatch(type, new object[0]);
    }

    public static void Send<T>(SigType type, T arg)
    {
        Dispatch(type, new object[] { arg });
    }

    public static void Send<T1, T2>(SigType type, T1 arg1, T2 arg2)
    {
        Dispatch(type, new object[] { arg1, arg2 });
    }

    private static void Dispatch(SigType type, object[] args)
    {
        List<Listener> list;
        if (!mListeners.TryGetValue(type, out list) || list.Count == 0)
        {
            return;
        }
        // Listeners may add or remove listeners while they run.
        Listener[] current = list.ToArray();
        for (int i = 0; i < current.Length; i++)
        {
            Listener listener = current[i];
            // Skips listeners removed by an earlier listener in this same Send; ones added
            // meanwhile are not in the snapshot and first run on the next Send.
            if (!list.Contains(listener))
            {
                continue;
            }
            // Removed before the call, so a Send of the same type from inside the handler won't
            // call it again.
            if (listener.Once)
            {
                list.Remove(listener);
            }
            Invoke(type, listener.Handler, args);
        }
    }

    private static void Invoke(SigType type, Delegate handler, object[] args)
    {
        Callback callback = handler as Callback;
        if (callback != null)
        {
            callback();
            return;
        }
        System.Reflection.ParameterInfo[] parameters = handler.Method.GetParameters();
        // A count mismatch skips just this listener, e.g. Send<int> to an Action<int, int>.
        if (parameters.Length != args.Length)
        {
            Logger.Log("[Signal]: " + type + " sent with " + args.Length + " arguments to a listener taking " + parameters.Length, 3, LogTag.Default);
            return;
        }
        object[] call = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            Type want = parameters[i].ParameterType;
            if (args[i] == null || want.IsInstanceOfType(args[i]))
            {
                call[i] = args[i];
            }
            else if (args[i] is IConvertible && (want.IsPrimitive || want.IsEnum))
            {
                // Handles a number sent to a listener of another numeric or enum type: an int 2
                // sent to an Action<float> arrives as 2f, and to an enum parameter as that enum's
                // member with value 2. A long too large for an int parameter makes
                // Convert.ChangeType throw OverflowException out of Send.
                call[i] = want.IsEnum ? Enum.ToObject(want, args[i]) : Convert.ChangeType(args[i], want);
            }
            else
            {
                Logger.Log("[Signal]: " + type + " sent a " + args[i].GetType().Name + " to a listener taking " + want.Name, 3, LogTag.Default);
                return;
            }
        }
        try
        {
            handler.DynamicInvoke(call);
        }
        catch (System.Reflection.TargetInvocationException e)
        {
            // Unwraps the reflection wrapper and rethrows the listener's own exception with its
            // stack trace; the exception leaves Send, so later listeners in this dispatch don't
            // run.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    #endregion
}
