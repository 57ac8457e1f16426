// Stand-in for UnityEngine.Events (Unity's UnityEvent / UnityAction): runtime listeners plus the persistent calls a prefab file wires.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A call set in a prefab file (Unity's inspector-wired listener): a public method, by name, on the target object or,
    /// failing that, on the first component of the target's GameObject that has it. A one-parameter method gets objectArgument, else
    /// (no argument given) the event's own argument when it fits, else argument converted (empty: the type's default).</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;
        public Object objectArgument;

        internal void Invoke(object[] args)
        {
            if (target == null || string.IsNullOrEmpty(method)) return;
            object obj = target;
            MethodInfo mi = Find(obj.GetType());
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (mi == null && go != null)
            {
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (c != null && (mi = Find(c.GetType())) != null) { obj = c; break; }
                }
            }
            if (mi == null) { Debug.LogWarning("UnityEvent: no method " + method + " on " + target.name); return; }
            ParameterInfo[] ps = mi.GetParameters();
            object[] call = new object[ps.Length];
            if (ps.Length == 1)
            {
                Type t = ps[0].ParameterType;
                if (objectArgument != null) call[0] = objectArgument;
                else if (argument == null && args.Length == 1 && (args[0] == null || t.IsInstanceOfType(args[0]))) call[0] = args[0];
                else if (string.IsNullOrEmpty(argument)) call[0] = t == typeof(string) ? "" : t.IsValueType ? Activator.CreateInstance(t) : null;
                else if (t.IsEnum) call[0] = Enum.Parse(t, argument);
                else call[0] = Convert.ChangeType(argument ?? "", t, CultureInfo.InvariantCulture);
            }
            mi.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, call, null);
        }

        MethodInfo Find(Type t)
        {
            foreach (MethodInfo mi in t.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                // The first public method with this name and at most one parameter wins, whatever
                // its parameter type. Unity instead matches the method against the argument type
                // stored with the call.
                if (mi.Name == method && mi.GetParameters().Length <= 1) return mi;
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> mCalls;

        private List<Delegate> Calls { get { return mCalls ?? (mCalls = new List<Delegate>()); } }

        protected void AddCall(Delegate d) { if (d != null) Calls.Add(d); }

        protected void RemoveCall(Delegate d)
        {
            Calls.RemoveAll(c => c.Target == d.Target && c.Method == d.Method);
        }

        public void RemoveAllListeners() { Calls.Clear(); }

        /// <summary>Runs the persistent calls, then returns the runtime listeners to call (those whose owner object still lives).</summary>
        protected List<Delegate> PrepareInvoke(params object[] args)
        {
            if (m_PersistentCalls != null)
            {
                foreach (PersistentCall p in m_PersistentCalls.ToArray()) p.Invoke(args);
            }
            List<Delegate> live = new List<Delegate>();
            foreach (Delegate d in Calls)
            {
                Object owner = d.Target as Object;
                if (ReferenceEquals(owner, null) || owner != null) live.Add(d);
            }
            return live;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (Delegate d in PrepareInvoke()) ((UnityAction)d)(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in PrepareInvoke(arg0)) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in PrepareInvoke(arg0, arg1)) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}
