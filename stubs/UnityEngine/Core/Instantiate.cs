// Stand-in for Unity's Instantiate: a deep copy of a GameObject tree (or asset) with its serialized fields re-pointed into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class Engine
    {
        static readonly Assembly sEngineAssembly = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).mGameObject : null);
            if (src == null)
            {
                Object copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map;
            GameObject root = CloneDetached(src, out map);
            root.name = src.name + "(Clone)";
            Transform t = root.mTransform;
            GoLive(root);
            if (parent == null)
            {
                RegisterRoot(root);
                if (position == null) { t.position = src.mTransform.position; t.rotation = src.mTransform.rotation; }
            }
            else
            {
                t.mParent = parent;
                parent.mChildren.Add(t);
                if (worldSpace && position == null) { t.position = src.mTransform.position; t.rotation = src.mTransform.rotation; }
            }
            if (position != null) t.position = position.Value;
            if (rotation != null) t.rotation = rotation.Value;
            if (root.activeInHierarchy) Activate(root);
            return original is Component ? map[original] : root;
        }

        // A copy of the tree that is not yet in any scene (no lifecycle has run on it).
        internal static GameObject CloneDetached(GameObject src, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(src, map);
            foreach (KeyValuePair<Object, Object> p in map)
            {
                if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map, 0);
            }
            return root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            Transform st = src.mTransform;
            GameObject dst = new GameObject(src.name, true, st is RectTransform ? new Type[] { typeof(RectTransform) } : new Type[0]);
            dst.mActiveSelf = src.mActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            Transform dt = dst.mTransform;
            dt.mLocalPosition = st.mLocalPosition;
            dt.mLocalRotation = st.mLocalRotation;
            dt.mLocalScale = st.mLocalScale;
            if (st is RectTransform) ((RectTransform)dt).CopyRectFrom((RectTransform)st);
            map[src] = dst;
            map[st] = dt;
            foreach (Component c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed) continue;
                map[c] = dst.AddComponentInternal(c.GetType());
            }
            foreach (Transform child in st.mChildren)
            {
                if (child.mDestroyed) continue;
                GameObject cc = CloneTree(child.mGameObject, map);
                cc.mTransform.mParent = dt;
                dt.mChildren.Add(cc.mTransform);
            }
            return dst;
        }

        internal static void GoLive(GameObject go)
        {
            go.mIsAsset = false;
            foreach (Transform c in go.mTransform.mChildren) GoLive(c.mGameObject);
        }

        internal static void AddRequired(GameObject go, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type named by each RequireComponent is used here, so a second or
                // third required type is never added; Unity's attribute can name up to three types
                // and adds each one that is missing.
                if (r.m_Type0 == typeof(RectTransform)) MakeRectTransform(go);
                else if (r.m_Type0 != null && go.GetComponent(r.m_Type0) == null && !r.m_Type0.IsAbstract) go.AddComponent(r.m_Type0);
            }
        }

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        #region serialized fields
        internal static bool IsEngineType(Type t) { return t.Assembly == sEngineAssembly; }

        // A field Unity's serializer would store: public or [SerializeField], not [NonSerialized], of a serializable type.
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            Type e = ElementType(t);
            if (e != null) return ElementType(e) == null && IsSerializableType(e);
            if (IsEngineType(t)) return true;
            if (t.IsAbstract || t.IsGenericType || (t.Namespace != null && t.Namespace.StartsWith("System"))) return false;
            return t.IsSerializable;
        }

        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool ShouldCopy(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) return false;
            if (IsEngineType(f.DeclaringType)) return !typeof(Delegate).IsAssignableFrom(f.FieldType) && !IsDelegateList(f.FieldType);
            return IsSerialized(f);
        }

        static bool IsDelegateList(Type t)
        {
            Type e = ElementType(t);
            return e != null && typeof(Delegate).IsAssignableFrom(e);
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    if (ShouldCopy(f)) f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
                }
            }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate || v is Type) return v;
            if (depth > 10) return null;
            Array a = v as Array;
            if (a != null)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            IDictionary d = v as IDictionary;
            if (d != null)
            {
                IDictionary r = (IDictionary)NewInstance(t);
                foreach (DictionaryEntry e in d) r[e.Key] = CloneValue(e.Value, map, depth + 1);
                return r;
            }
            IList l = v as IList;
            if (l != null && t.IsGenericType)
            {
                IList r = (IList)NewInstance(t);
                foreach (object e in l) r.Add(CloneValue(e, map, depth + 1));
                return r;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            object copy = NewInstance(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
        #endregion
    }
}
