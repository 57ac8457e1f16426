// Stand-in for UnityEngine.GameObject (Unity engine object model: components, activation, lookup).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds an object's components, active flag and tag, and hands activation, parenting and
    /// object lookup to Engine. activeInHierarchy walks the parent chain, and the component queries
    /// skip destroyed components.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal Transform mTransform;
        internal bool mActiveSelf = true;
        internal bool mIsAsset;
        internal SceneData mScene;
        string mTag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, params Type[] components)
        {
            this.name = name;
            mIsAsset = asset;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            AddComponentInternal(rect ? typeof(RectTransform) : typeof(Transform));
            if (!asset) Engine.RegisterRoot(this);
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
            }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return mTransform; } }
        /// <summary>
        /// Any int is stored here; Unity rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted and null becomes Untagged, while Unity throws for a tag not
        /// defined in the project; CompareTag likewise only compares, where Unity reports an error
        /// for an undefined tag.
        /// </summary>
        public string tag { get { return mTag; } set { mTag = value ?? "Untagged"; } }
        public bool CompareTag(string tag) { return mTag == tag; }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (mDestroyed) return false;
                for (Transform t = mTransform; t != null; t = t.mParent) if (!t.mGameObject.mActiveSelf) return false;
                return true;
            }
        }
        public Scene scene { get { GameObject root = mTransform.root.mGameObject; return new Scene(root.mScene); } }

        public void SetActive(bool value) { Engine.SetActive(this, value); }

        internal Component AddComponentInternal(Type type)
        {
            Component.sPendingOwner = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { Component.sPendingOwner = null; }
            c.mGameObject = this;
            if (c is Transform) mTransform = (Transform)c;
            mComponents.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return mTransform;
            if (componentType == typeof(RectTransform)) return Engine.MakeRectTransform(this);
            Engine.AddRequired(this, componentType);
            Component c = AddComponentInternal(componentType);
            Engine.OnComponentAdded(c);
            return c;
        }

        static bool Alive(Component c) { return !c.mDestroyed; }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents) if (c is T && Alive(c)) return (T)(object)c;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents) if (type.IsInstanceOfType(c) && Alive(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in mComponents) if (Alive(c) && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in mComponents) if (c is T && Alive(c)) results.Add((T)(object)c);
        }
        public T[] GetComponents<T>() { List<T> l = new List<T>(); GetComponents<T>(l); return l.ToArray(); }
        public Component[] GetComponents(Type type)
        {
            List<Component> l = new List<Component>();
            foreach (Component c in mComponents) if (type.IsInstanceOfType(c) && Alive(c)) l.Add(c);
            return l.ToArray();
        }

        internal void CollectInChildren<T>(bool includeInactive, List<T> into, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in mComponents)
            {
                if (c is T && Alive(c)) { into.Add((T)(object)c); if (firstOnly) return; }
            }
            foreach (Transform child in mTransform.mChildren.ToArray())
            {
                child.mGameObject.CollectInChildren(includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> l = new List<T>();
            CollectInChildren<T>(includeInactive, l, true);
            return l.Count > 0 ? l[0] : default(T);
        }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (Component c in GetComponentsInChildren<Component>(includeInactive)) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> l = new List<T>();
            CollectInChildren<T>(includeInactive, l, false);
            return l.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                if (!t.mGameObject.activeInHierarchy) continue;
                T c = t.mGameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> l = new List<T>();
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                if (includeInactive || t.mGameObject.activeInHierarchy) l.AddRange(t.mGameObject.GetComponents<T>());
            }
            return l.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in mComponents.ToArray())
            {
                if (!(c is MonoBehaviour) || !Alive(c)) continue;
                if (Engine.InvokeByName(c, methodName, value)) found = true;
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // A primitive: its mesh (named after the shape) on a MeshFilter, and a MeshRenderer.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Unlike Unity's primitives, the mesh here is empty apart from its name, and no
            // collider or material is added.
            GameObject go = new GameObject(type.ToString());
            Mesh mesh = new Mesh();
            mesh.name = type.ToString();
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            return go;
        }

        public static GameObject Find(string name) { return Engine.FindGameObject(name); }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        /// <summary>
        /// An undefined tag gives an empty array here; Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject go in Engine.AllActiveObjects()) if (go.mTag == tag) l.Add(go);
            return l.ToArray();
        }
    }
}
