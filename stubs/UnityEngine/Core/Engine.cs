// Stand-in for Unity's player loop: component lifecycle messages, activation, destruction, coroutines, invokes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static partial class Engine
    {
        /// <summary>
        /// Runs a stubbed player loop. Each Frame call advances time, then runs pending Starts,
        /// Update, ready coroutines, due invokes, Starts again, LateUpdate, async-operation ticks,
        /// end-of-frame coroutines, due destroys and queued end-of-frame actions, in that order.
        /// Lifecycle messages are found by reflection and cached per type. Activation changes wake
        /// or sleep components down the hierarchy, and deactivating an object also stops its
        /// coroutines. Unlike in Unity, time moves only by the dt each Frame call is given.
        /// </summary>
        internal sealed class Messages
        {
            /// <summary>
            /// Unlike Unity, no FixedUpdate, OnGUI or collision messages are looked up, so such
            /// methods are never called here.
            /// </summary>
            public MethodInfo Awake, Start, Update, LateUpdate, OnEnable, OnDisable, OnDestroy;
            public MethodInfo OnApplicationPause, OnApplicationFocus, OnApplicationQuit;
        }

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time, rate;
        }

        internal static bool sInFrame;
        internal static readonly List<Action> sEndOfFrameActions = new List<Action>();
        static readonly Dictionary<Type, Messages> sMessages = new Dictionary<Type, Messages>();
        static readonly List<Component> sComponents = new List<Component>();
        static readonly List<Component> sPendingStart = new List<Component>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> sInvokes = new List<InvokeEntry>();
        static readonly List<AsyncOperation> sOperations = new List<AsyncOperation>();
        sealed class PendingDestroy
        {
            public Object target;
            public float time;
        }
        static readonly List<PendingDestroy> sPendingDestroy = new List<PendingDestroy>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        #region messages
        internal static Messages For(Type type)
        {
            Messages m;
            if (sMessages.TryGetValue(type, out m)) return m;
            m = new Messages();
            m.Awake = Find(type, "Awake"); m.Start = Find(type, "Start"); m.Update = Find(type, "Update");
            m.LateUpdate = Find(type, "LateUpdate"); m.OnEnable = Find(type, "OnEnable"); m.OnDisable = Find(type, "OnDisable");
            m.OnDestroy = Find(type, "OnDestroy"); m.OnApplicationQuit = Find(type, "OnApplicationQuit");
            m.OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool));
            m.OnApplicationFocus = Find(type, "OnApplicationFocus", typeof(bool));
            sMessages[type] = m;
            return m;
        }

        static MethodInfo Find(Type type, string name, params Type[] args)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo mi = t.GetMethod(name, All | BindingFlags.DeclaredOnly, null, args, null);
                if (mi != null) return mi;
            }
            return null;
        }

        internal static object Call(Object target, MethodInfo mi, params object[] args)
        {
            if (mi == null) return null;
            try { return mi.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        static MethodInfo FindByName(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(All | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name) continue;
                    int n = mi.GetParameters().Length;
                    if (n == 0 || (n == 1 && (value == null || mi.GetParameters()[0].ParameterType.IsInstanceOfType(value)))) return mi;
                }
            }
            return null;
        }

        internal static bool InvokeByName(Component target, string name, object value)
        {
            MethodInfo mi = FindByName(target.GetType(), name, value);
            if (mi == null) return false;
            Call(target, mi, mi.GetParameters().Length == 0 ? new object[0] : new object[] { value });
            return true;
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object value)
        {
            MethodInfo mi = FindByName(target.GetType(), name, value);
            if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            return (IEnumerator)Call(target, mi, mi.GetParameters().Length == 0 ? new object[0] : new object[] { value });
        }
        #endregion

        #region lifecycle
        static bool IsLive(Component c)
        {
            if (c.mDestroyed || c.mGameObject == null || !c.mGameObject.activeInHierarchy) return false;
            Behaviour b = c as Behaviour;
            return b == null || b.mEnabled;
        }

        static void Register(Component c)
        {
            if (c.mRegistered) return;
            c.mRegistered = true;
            Messages m = For(c.GetType());
            if (m.Update != null || m.LateUpdate != null || m.OnApplicationPause != null || m.OnApplicationFocus != null || m.OnApplicationQuit != null)
                sComponents.Add(c);
        }

        // Awake (once) and OnEnable for a component whose object is active in the hierarchy.
        static void Wake(Component c)
        {
            Register(c);
            if (c.mDestroyed || !c.mGameObject.activeInHierarchy) return;
            Messages m = For(c.GetType());
            if (!c.mAwoken)
            {
                c.mAwoken = true;
                Call(c, m.Awake);
            }
            Behaviour b = c as Behaviour;
            if (!c.mDestroyed && !c.mEnableCalled && (b == null || b.mEnabled) && c.mGameObject.activeInHierarchy)
            {
                c.mEnableCalled = true;
                Call(c, m.OnEnable);
                if (!c.mStarted) sPendingStart.Add(c);
            }
        }

        static void Sleep(Component c)
        {
            if (!c.mEnableCalled) return;
            c.mEnableCalled = false;
            Call(c, For(c.GetType()).OnDisable);
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c.mGameObject.mIsAsset) return;
            Wake(c);
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b.mGameObject == null || b.mGameObject.mIsAsset || !b.mGameObject.activeInHierarchy) return;
            if (b.mEnabled) Wake(b);
            else Sleep(b);
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.mComponents.ToArray()) Wake(c);
            foreach (Transform t in go.mTransform.mChildren.ToArray()) if (t.mGameObject.mActiveSelf) Activate(t.mGameObject);
        }

        internal static void ActivateRoot(GameObject go) { if (go.activeInHierarchy) Activate(go); }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray()) Sleep(c);
            StopCoroutinesOf(go);
            foreach (Transform t in go.mTransform.mChildren.ToArray()) if (t.mGameObject.mActiveSelf) Deactivate(t.mGameObject);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.mActiveSelf == value) return;
            bool was = go.activeInHierarchy;
            go.mActiveSelf = value;
            if (go.mIsAsset) return;
            bool now = go.activeInHierarchy;
            if (now && !was) Activate(go);
            else if (was && !now) Deactivate(go);
        }
        #endregion

        #region hierarchy and scenes
        internal static void RegisterRoot(GameObject go)
        {
            go.mScene = SceneManager.Active;
            go.mScene.roots.Add(go.mTransform);
        }

        internal static List<Transform> RootList(GameObject go)
        {
            return go.mIsAsset || go.mScene == null ? null : go.mScene.roots;
        }

        internal static void SetParent(Transform t, Transform p, bool worldPositionStays)
        {
            if (p == t.mParent) return;
            if (p != null && p.IsChildOf(t)) { Debug.LogError("Cannot make a transform a child of itself"); return; }
            GameObject go = t.mGameObject;
            bool was = go.activeInHierarchy;
            Vector3 pos = t.position, scale = t.lossyScale;
            Quaternion rot = t.rotation;
            SceneData scene = t.root.mGameObject.mScene;
            if (t.mParent != null) RemoveRef(t.mParent.mChildren, t);
            else if (go.mScene != null) RemoveRef(go.mScene.roots, t);
            go.mScene = null;
            t.mParent = p;
            if (p != null) p.mChildren.Add(t);
            else if (!go.mIsAsset) { go.mScene = scene ?? SceneManager.Active; go.mScene.roots.Add(t); }
            if (worldPositionStays)
            {
                t.rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                t.localScale = new Vector3(ps.x != 0f ? scale.x / ps.x : 0f, ps.y != 0f ? scale.y / ps.y : 0f, ps.z != 0f ? scale.z / ps.z : 0f);
                t.position = pos;
            }
            if (go.mIsAsset) return;
            bool now = go.activeInHierarchy;
            if (now && !was) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static RectTransform MakeRectTransform(GameObject go)
        {
            Transform old = go.mTransform;
            if (old is RectTransform) return (RectTransform)old;
            Component.sPendingOwner = go;
            RectTransform rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
            rt.mGameObject = go;
            rt.mLocalRotation = old.mLocalRotation;
            rt.mLocalScale = old.mLocalScale;
            rt.localPosition = old.mLocalPosition;
            rt.mParent = old.mParent;
            List<Transform> siblings = old.SiblingList();
            if (siblings != null) siblings[siblings.IndexOf(old)] = rt;
            foreach (Transform c in old.mChildren) { c.mParent = rt; rt.mChildren.Add(c); }
            old.mChildren.Clear();
            old.mDestroyed = true;
            go.mComponents[go.mComponents.IndexOf(old)] = rt;
            go.mTransform = rt;
            return rt;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).mGameObject : null);
            if (go == null || go.mIsAsset) return;
            Transform root = go.mTransform.root;
            GameObject r = root.mGameObject;
            if (r.mScene == SceneManager.sDontDestroy) return;
            if (r.mScene != null) RemoveRef(r.mScene.roots, root);
            r.mScene = SceneManager.sDontDestroy;
            r.mScene.roots.Add(root);
        }

        internal static IEnumerable<GameObject> Roots()
        {
            List<GameObject> l = new List<GameObject>();
            foreach (SceneData s in SceneManager.sScenes) foreach (Transform t in s.roots) if (!t.mDestroyed) l.Add(t.mGameObject);
            foreach (Transform t in SceneManager.sDontDestroy.roots) if (!t.mDestroyed) l.Add(t.mGameObject);
            return l;
        }

        static void Walk(GameObject go, List<GameObject> into, bool activeOnly)
        {
            if (activeOnly && !go.mActiveSelf) return;
            into.Add(go);
            foreach (Transform t in go.mTransform.mChildren) Walk(t.mGameObject, into, activeOnly);
        }

        internal static List<GameObject> AllActiveObjects()
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject r in Roots()) Walk(r, l, true);
            return l;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
                foreach (GameObject r in Roots())
                {
                    if (r.name != parts[0] || !r.mActiveSelf) continue;
                    Transform t = parts.Length > 1 ? r.mTransform.Find(parts[1]) : r.mTransform;
                    if (t != null && t.mGameObject.activeInHierarchy) return t.mGameObject;
                }
                return null;
            }
            foreach (GameObject go in AllActiveObjects()) if (go.name == name) return go;
            return null;
        }

        internal static Object[] FindObjectsOfType(Type type)
        {
            List<Object> l = new List<Object>();
            foreach (GameObject go in AllActiveObjects())
            {
                if (type.IsInstanceOfType(go)) l.Add(go);
                foreach (Component c in go.mComponents)
                {
                    if (!c.mDestroyed && type.IsInstanceOfType(c)) l.Add(c);
                }
            }
            return l.ToArray();
        }
        #endregion

        #region destruction
        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            PendingDestroy p = new PendingDestroy();
            p.target = obj;
            p.time = Time.time + t;
            sPendingDestroy.Add(p);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null) { DestroyTree(go, true); return; }
            Component c = obj as Component;
            if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (c != null)
            {
                Sleep(c);
                if (c.mAwoken) Call(c, For(c.GetType()).OnDestroy);
                c.mDestroyed = true;
                RemoveRef(c.mGameObject.mComponents, c);
                return;
            }
            obj.mDestroyed = true;
        }

        static void DestroyTree(GameObject go, bool detach)
        {
            if (go.mDestroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            foreach (Transform t in go.mTransform.mChildren.ToArray()) DestroyTree(t.mGameObject, false);
            foreach (Component c in go.mComponents.ToArray())
            {
                if (c.mAwoken && !c.mDestroyed) Call(c, For(c.GetType()).OnDestroy);
                c.mDestroyed = true;
            }
            go.mDestroyed = true;
            if (!detach) return;
            Transform tr = go.mTransform;
            if (tr.mParent != null) RemoveRef(tr.mParent.mChildren, tr);
            else if (go.mScene != null) RemoveRef(go.mScene.roots, tr);
        }
        #endregion

        #region coroutines and invokes
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.mGameObject == null || owner.mGameObject.mIsAsset || !owner.mGameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner.mGameObject != null ? owner.mGameObject.name : "") + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.mOwner = owner;
            co.mRoot = routine;
            co.mMethodName = methodName;
            co.mStack.Push(routine);
            sCoroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in sCoroutines) if (co.mOwner == (object)owner && !co.mDone && match(co)) co.mDone = true;
        }

        static void StopCoroutinesOf(GameObject go)
        {
            foreach (Coroutine co in sCoroutines) if (co.mOwner.mGameObject == go) co.mDone = true;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Step(Coroutine co)
        {
            co.mWait = null;
            while (!co.mDone)
            {
                if (co.mOwner.mDestroyed || !co.mOwner.mGameObject.activeInHierarchy) { co.mDone = true; return; }
                IEnumerator top = co.mStack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.mDone = true; return; }
                if (!moved)
                {
                    co.mStack.Pop();
                    if (co.mStack.Count == 0) co.mDone = true;
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { co.mStack.Push(nested); continue; }
                co.mWait = y;
                co.mResumeFrame = Time.frameCount + 1;
                WaitForSeconds w = y as WaitForSeconds;
                if (w != null) co.mResumeTime = Time.time + w.mSeconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.mWait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is Coroutine) return ((Coroutine)w).mDone;
            // A scene load held back by allowSceneActivation = false also resumes its waiter once it is ready (progress 0.9).
            AsyncOperation op = w as AsyncOperation;
            // In Unity, a waiter on an operation held by allowSceneActivation = false stays
            // suspended until isDone, which never comes while activation is held; here it resumes
            // once progress reaches 0.9.
            if (op != null) return op.mDone || (!op.mAllowActivation && op.mProgress >= 0.9f);
            if (Time.frameCount < co.mResumeFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.mResumeTime;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in sCoroutines.ToArray())
            {
                if (!co.mDone && Ready(co, endOfFrame)) Step(co);
            }
            sCoroutines.RemoveAll(c => c.mDone);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            InvokeEntry e = new InvokeEntry();
            e.owner = owner; e.method = method; e.time = Time.time + time; e.rate = rate;
            sInvokes.Add(e);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            sInvokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return sInvokes.Exists(e => e.owner == (object)owner && e.method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in sInvokes.ToArray())
            {
                if (e.owner.mDestroyed) { sInvokes.Remove(e); continue; }
                if (Time.time < e.time || !sInvokes.Contains(e)) continue;
                if (e.rate > 0f) e.time += e.rate; else sInvokes.Remove(e);
                if (e.owner.mGameObject.activeInHierarchy && !InvokeByName(e.owner, e.method, null))
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
            }
        }

        internal static void AddOperation(AsyncOperation op)
        {
            op.mStartFrame = Time.frameCount;
            sOperations.Add(op);
        }
        #endregion

        #region frame
        static void RunStarts()
        {
            while (sPendingStart.Count > 0)
            {
                Component[] batch = sPendingStart.ToArray();
                sPendingStart.Clear();
                foreach (Component c in batch)
                {
                    if (c.mStarted || !IsLive(c)) continue;
                    c.mStarted = true;
                    IEnumerator routine = Call(c, For(c.GetType()).Start) as IEnumerator;
                    if (routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, routine, null);
                }
            }
        }

        static void RunMessage(Func<Messages, MethodInfo> pick)
        {
            foreach (Component c in sComponents.ToArray())
            {
                MethodInfo mi = pick(For(c.GetType()));
                if (mi != null && c.mStarted && IsLive(c)) Call(c, mi);
            }
        }

        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            sInFrame = true;
            try
            {
                RunStarts();
                RunMessage(m => m.Update);
                RunCoroutines(false);
                RunInvokes();
                RunStarts();
                RunMessage(m => m.LateUpdate);
                // Operations do no real loading: Tick sets progress to 0.9 at once and completes
                // in a later frame than the one AddOperation ran in, while Unity's loads take as
                // long as their work.
                foreach (AsyncOperation op in sOperations.ToArray()) op.Tick();
                sOperations.RemoveAll(o => o.mDone);
                // These resume after LateUpdate and the operation ticks; Unity resumes them after
                // the frame is rendered, and no rendering happens here.
                RunCoroutines(true);
                foreach (PendingDestroy p in sPendingDestroy.ToArray())
                {
                    if (p.time > Time.time) continue;
                    sPendingDestroy.Remove(p);
                    DestroyNow(p.target);
                }
            }
            finally { sInFrame = false; }
            Action[] actions = sEndOfFrameActions.ToArray();
            sEndOfFrameActions.Clear();
            foreach (Action a in actions) a();
            sComponents.RemoveAll(c => c.mDestroyed);
        }

        internal static void Reset()
        {
            foreach (GameObject go in Roots()) DestroyNow(go);
            SceneManager.sScenes.Clear();
            SceneManager.sDontDestroy.roots.Clear();
            SceneManager.sActive = null;
            sComponents.Clear(); sPendingStart.Clear(); sCoroutines.Clear(); sInvokes.Clear(); sOperations.Clear();
            sPendingDestroy.Clear(); sEndOfFrameActions.Clear();
            Time.Reset();
        }

        internal static void Broadcast(Func<Messages, MethodInfo> pick, params object[] args)
        {
            foreach (Component c in sComponents.ToArray())
            {
                MethodInfo mi = pick(For(c.GetType()));
                if (mi != null && !c.mDestroyed && c.mAwoken && c.mGameObject.activeInHierarchy) Call(c, mi, args);
            }
        }
        #endregion
    }
}
