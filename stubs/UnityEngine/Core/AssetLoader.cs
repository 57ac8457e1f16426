// Stand-in for Unity's asset deserialisation: reads data files, JSON prefabs and ScriptableObject files from a folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Load normalises the path, finds a file by trying each data extension and then a
    /// case-insensitive walk, and caches each result under the path plus the requested kind. Read
    /// turns a JSON file holding "prefab" into a GameObject tree, one holding "scriptable" into a
    /// ScriptableObject, and other files into a TextAsset. For a prefab, BuildNode first creates
    /// every object and component, then LoadPrefab sets their fields so that "ref" paths can reach
    /// any node, and only then does FillBlanks run.
    /// </summary>
    internal sealed class AssetLoader
    {
        static readonly string[] sDataExtensions = { ".json", ".txt", ".csv", ".bytes", ".xml", ".html", "" };
        static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal readonly string mRoot;
        readonly Dictionary<string, Object> mCache = new Dictionary<string, Object>();
        readonly HashSet<string> mLoading = new HashSet<string>();

        public AssetLoader(string root) { mRoot = root; }

        string FileFor(string path)
        {
            foreach (string ext in sDataExtensions)
            {
                string f = Path.Combine(mRoot, path + ext);
                if (File.Exists(f)) return f;
            }
            // Unity's Resources paths ignore case.
            string dir = Directory.Exists(mRoot) ? mRoot : null;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1 && dir != null; i++) dir = Match(Directory.GetDirectories(dir), parts[i], "");
            if (dir == null) return null;
            foreach (string ext in sDataExtensions)
            {
                string f = Match(Directory.GetFiles(dir), parts[parts.Length - 1], ext);
                if (f != null) return f;
            }
            return null;
        }

        static string Match(string[] entries, string name, string ext)
        {
            foreach (string e in entries) if (string.Equals(Path.GetFileName(e), name + ext, StringComparison.OrdinalIgnoreCase)) return e;
            return null;
        }

        public bool Exists(string path) { return FileFor(path) != null; }

        public Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            string file = FileFor(path);
            bool wantsPrefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            string key = path + "|" + (wantsPrefab ? "GameObject" : type.FullName);
            Object cached;
            if (mCache.TryGetValue(key, out cached) && cached) return Pick(cached, type);
            // A load of the same path and kind made while that one is still being read, such as a
            // prefab field whose "asset" names the prefab itself, gets null instead of the asset.
            if (mLoading.Contains(key)) return null;
            mLoading.Add(key);
            try
            {
                Object asset = Read(path, file, type, wantsPrefab);
                if (asset != null) mCache[key] = asset;
                return Pick(asset, type);
            }
            finally { mLoading.Remove(key); }
        }

        static Object Pick(Object asset, Type type)
        {
            if (asset is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)asset).GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        Object Read(string path, string file, Type type, bool wantsPrefab)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (file != null && file.EndsWith(".json"))
            {
                JObject top = null;
                try { top = JObject.Parse(File.ReadAllText(file)); } catch (Exception) { }
                if (top != null && top["prefab"] is JObject)
                {
                    if (!wantsPrefab && type != typeof(Object)) return null;
                    return LoadPrefab((JObject)top["prefab"], name);
                }
                if (top != null && top["scriptable"] != null)
                {
                    Type st = FindType((string)top["scriptable"]);
                    if (st == null) { Debug.LogError("Unknown ScriptableObject type in " + file); return null; }
                    ScriptableObject so = ScriptableObject.CreateInstance(st);
                    so.name = name;
                    if (top["fields"] is JObject) foreach (JProperty p in ((JObject)top["fields"]).Properties()) SetMember(so, p.Name, p.Value, null);
                    return so;
                }
            }
            if (wantsPrefab) return null;
            if (file != null && (type == typeof(Object) || type == typeof(TextAsset))) return new TextAsset(File.ReadAllBytes(file), name);
            if (type == typeof(Object) || type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            // Unity's Resources.Load gives null for a path with no asset, but here any other type
            // gets a new blank instance named after the last path segment, whether or not a file
            // exists. Only Object, TextAsset and ScriptableObject requests without a matching
            // file, and prefab requests, get null.
            Object blank = (Object)Engine.NewInstance(type);
            blank.name = name;
            return blank;
        }

        #region prefabs
        sealed class Pending
        {
            public object target;
            public JObject json;
        }

        GameObject LoadPrefab(JObject json, string name)
        {
            List<Pending> pending = new List<Pending>();
            GameObject root = BuildNode(json, null, pending);
            if (json["name"] == null) root.name = name;
            foreach (Pending p in pending)
            {
                foreach (JProperty prop in p.json.Properties())
                {
                    if (prop.Name != "type") SetMember(p.target, prop.Name, prop.Value, root);
                }
            }
            foreach (Pending p in pending) if (p.target is Component) FillBlanks((Component)p.target, 0);
            return root;
        }

        GameObject BuildNode(JObject json, Transform parent, List<Pending> pending)
        {
            bool rect = parent is RectTransform;
            GameObject go = new GameObject((string)json["name"] ?? "GameObject", true, rect ? new Type[] { typeof(RectTransform) } : new Type[0]);
            go.mActiveSelf = json["active"] == null || (bool)json["active"];
            if (json["layer"] != null) go.layer = (int)json["layer"];
            if (json["tag"] != null) go.tag = (string)json["tag"];
            if (parent != null) { go.mTransform.mParent = parent; parent.mChildren.Add(go.mTransform); }
            JArray comps = json["components"] as JArray;
            if (comps != null)
            {
                foreach (JObject c in comps)
                {
                    string typeName = (string)c["type"];
                    Type t = FindType(typeName);
                    if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("Prefab " + go.name + ": unknown component type " + typeName); continue; }
                    Pending p = new Pending();
                    p.json = c;
                    if (t == typeof(RectTransform)) p.target = Engine.MakeRectTransform(go);
                    else if (t == typeof(Transform)) p.target = go.mTransform;
                    else
                    {
                        Engine.AddRequired(go, t);
                        p.target = go.GetComponent(t) != null && t.IsDefined(typeof(DisallowMultipleComponent), true) ? go.GetComponent(t) : go.AddComponentInternal(t);
                    }
                    pending.Add(p);
                }
            }
            JArray children = json["children"] as JArray;
            if (children != null) foreach (JObject c in children) BuildNode(c, go.mTransform, pending);
            return go;
        }

        // Serialized reference fields the file leaves unset get blank objects, as a wired prefab would have them.
        static void FillBlanks(Component c, int depth)
        {
            for (Type t = c.GetType(); t != null && !Engine.IsEngineType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    if (!Engine.IsSerialized(f)) continue;
                    object v = f.GetValue(c);
                    if (v != null && !(v is Object && !(Object)v)) continue;
                    Type ft = f.FieldType;
                    Type e = Engine.ElementType(ft);
                    if (e != null) f.SetValue(c, ft.IsArray ? Array.CreateInstance(e, 0) : Activator.CreateInstance(ft));
                    else if (typeof(Object).IsAssignableFrom(ft)) f.SetValue(c, Blank(ft, f.Name, c.mGameObject, depth));
                    else if (!ft.IsValueType && ft != typeof(string)) f.SetValue(c, Engine.NewInstance(ft));
                }
            }
        }

        static Object Blank(Type t, string name, GameObject owner, int depth)
        {
            if (t.IsAbstract || t == typeof(Object) || t == typeof(Component)) return null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                bool rect = owner.mTransform is RectTransform || t == typeof(RectTransform);
                // Unity leaves an unassigned reference null. Here a GameObject, Transform or
                // component reference becomes a new child of the owner named after the field, and
                // that child's own blanks are filled only while depth is below three. Other
                // engine-object types become bare instances, and abstract types stay null.
                GameObject child = new GameObject(name, true, rect ? new Type[] { typeof(RectTransform) } : new Type[0]);
                child.mTransform.mParent = owner.mTransform;
                owner.mTransform.mChildren.Add(child.mTransform);
                if (t == typeof(GameObject)) return child;
                if (typeof(Transform).IsAssignableFrom(t)) return child.mTransform;
                Engine.AddRequired(child, t);
                Component comp = child.AddComponentInternal(t);
                if (depth < 3) FillBlanks(comp, depth + 1);
                return comp;
            }
            Object asset = (Object)Engine.NewInstance(t);
            asset.name = name;
            return asset;
        }
        #endregion

        #region values
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Type found;
            if (sTypes.TryGetValue(name, out found) && found != null) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name, false);
                if (t != null) { found = t; break; }
            }
            if (found == null)
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                    {
                        if (t != null && t.Name == name && Rank(t) > Rank(found)) found = t;
                    }
                }
            }
            sTypes[name] = found;
            return found;
        }

        // Simple names prefer engine-object types of the game (global namespace) or of UnityEngine.
        static int Rank(Type t)
        {
            if (t == null) return 0;
            if (!typeof(Object).IsAssignableFrom(t)) return 1;
            return t.Namespace == null || t.Namespace.StartsWith("UnityEngine") ? 3 : 2;
        }

        internal void SetMember(object target, string key, JToken value, GameObject root)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(key, All | BindingFlags.DeclaredOnly);
                if (f != null && !f.IsStatic) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
            }
            PropertyInfo p = target.GetType().GetProperty(key, BindingFlags.Instance | BindingFlags.Public);
            if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
            Debug.LogWarning("Prefab: " + target.GetType().Name + " has no field or property " + key);
        }

        object Convert(JToken v, Type t, GameObject root)
        {
            if (v == null || v.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            JObject o = v as JObject;
            if (o != null && o["ref"] != null)
            {
                string path = (string)o["ref"];
                Transform tr = root == null ? null : path.Length == 0 ? root.mTransform : root.mTransform.Find(path);
                if (tr == null) { Debug.LogWarning("Prefab: no object at path " + path); return null; }
                if (t == typeof(GameObject)) return tr.mGameObject;
                if (t.IsInstanceOfType(tr)) return tr;
                return tr.mGameObject.GetComponent(t);
            }
            if (o != null && o["asset"] != null) return Load((string)o["asset"], t) ?? Resources.Load((string)o["asset"], t);
            if (t.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, (long)v);
            if (t == typeof(string)) return (string)v;
            if (t.IsPrimitive) return System.Convert.ChangeType(((JValue)v).Value, t, CultureInfo.InvariantCulture);
            JArray arr = v as JArray;
            Type e = Engine.ElementType(t);
            if (arr != null && e != null)
            {
                IList list = t.IsArray ? Array.CreateInstance(e, arr.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < arr.Count; i++)
                {
                    object x = Convert(arr[i], e, root);
                    if (t.IsArray) list[i] = x; else list.Add(x);
                }
                return list;
            }
            if (arr != null && t.IsValueType)
            {
                foreach (ConstructorInfo ci in t.GetConstructors())
                {
                    ParameterInfo[] ps = ci.GetParameters();
                    if (ps.Length != arr.Count) continue;
                    object[] args = new object[ps.Length];
                    for (int i = 0; i < ps.Length; i++) args[i] = Convert(arr[i], ps[i].ParameterType, root);
                    return ci.Invoke(args);
                }
            }
            if (o != null)
            {
                object inst = Engine.NewInstance(t);
                foreach (JProperty p in o.Properties()) SetMember(inst, p.Name, p.Value, root);
                return inst;
            }
            return v.ToObject(t);
        }
        #endregion
    }
}
