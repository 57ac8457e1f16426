// Stand-in for UnityEngine.Resources, TextAsset and AssetBundle: assets read from a folder (data files, JSON prefabs, blank art placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static AssetLoader sLoader;

        internal static AssetLoader Loader
        {
            get
            {
                PlayerHost.EnsureInitialized();
                if (sLoader == null || sLoader.mRoot != PlayerHost.ResourcesPath) sLoader = new AssetLoader(PlayerHost.ResourcesPath);
                return sLoader;
            }
        }

        internal static void ClearCache() { sLoader = null; }

        public static Object Load(string path) { return Loader.Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance) { return Loader.Load(path, systemTypeInstance); }
        public static T Load<T>(string path) where T : Object { return Loader.Load(path, typeof(T)) as T; }

        // Loads Resources/Scenes/<name>, else Scenes/<name> of a loaded asset bundle, into the active scene: the file's root object,
        // or its children when the root holds nothing but its transform (a scene with several root objects). False when neither has it.
        internal static bool InstantiateScene(string name)
        {
            GameObject prefab = Loader.Load("Scenes/" + name, typeof(GameObject)) as GameObject;
            AssetBundle bundle = prefab == null ? AssetBundle.HoldingScene(name) : null;
            if (bundle != null) prefab = bundle.mLoader.Load("Scenes/" + name, typeof(GameObject)) as GameObject;
            if (prefab == null) return false;
            Dictionary<Object, Object> map;
            GameObject root = Engine.CloneDetached(prefab, out map);
            List<GameObject> roots = new List<GameObject>();
            if (root.mComponents.Count == 1 && root.mTransform.mChildren.Count > 0)
            {
                foreach (Transform t in root.mTransform.mChildren) { t.mParent = null; roots.Add(t.mGameObject); }
                root.mTransform.mChildren.Clear();
                root.mDestroyed = true;
            }
            else roots.Add(root);
            foreach (GameObject go in roots) { Engine.GoLive(go); Engine.RegisterRoot(go); }
            foreach (GameObject go in roots) Engine.ActivateRoot(go);
            return true;
        }
    }

    public class TextAsset : Object
    {
        byte[] mBytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { mBytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { mBytes = bytes; this.name = name; }

        public byte[] bytes { get { return mBytes; } }
        public string text
        {
            get
            {
                int skip = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(mBytes, skip, mBytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> sLoaded = new List<AssetBundle>();
        internal AssetLoader mLoader;

        // The loaded bundle that holds the scene (as Scenes/<name>), or null.
        internal static AssetBundle HoldingScene(string name)
        {
            foreach (AssetBundle b in sLoaded) if (b.mLoader.Exists("Scenes/" + name)) return b;
            return null;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            string dir = path;
            // A folder path is used as the bundle as it stands, and a file is unpacked as a zip
            // archive under the cache folder, once per name and write time. Unity's LoadFromFile
            // reads its own bundle file in place.
            if (!Directory.Exists(dir))
            {
                if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
                dir = Path.Combine(Caching.Folder, Path.GetFileName(path) + "-" + File.GetLastWriteTimeUtc(path).Ticks);
                // An unreadable archive (a failed download's empty file) loads as Unity's does: an error and null.
                try { if (!Directory.Exists(dir)) ZipFile.ExtractToDirectory(path, dir); }
                catch (InvalidDataException) { Debug.LogError("Failed to read data for the AssetBundle " + path); return null; }
            }
            AssetBundle b = new AssetBundle();
            b.name = Path.GetFileName(path);
            b.mLoader = new AssetLoader(dir);
            // Loading the same path again adds a second bundle here, whereas Unity logs an error
            // and returns null.
            sLoaded.Add(b);
            return b;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest();
            // The bundle is loaded at once, unlike Unity, whose request finishes on a later frame.
            r.assetBundle = LoadFromFile(path);
            r.Complete();
            return r;
        }

        public bool Contains(string name) { return mLoader.Exists(AssetName(name)); }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            if (mDestroyed) return null;
            return mLoader.Load(AssetName(name), type);
        }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest r = new AssetBundleRequest();
            r.asset = LoadAsset(name, type);
            r.Complete();
            return r;
        }
        /// <summary>
        /// The argument is ignored, so assets already loaded stay usable; Unity destroys them when
        /// it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { mDestroyed = true; sLoaded.Remove(this); }

        // Bundle asset names may be full project paths with extensions; the folder holds them by plain name.
        string AssetName(string name)
        {
            string n = name.Replace('\\', '/');
            string ext = Path.GetExtension(n);
            if (ext == ".prefab" || ext == ".asset" || ext == ".png" || ext == ".jpg" || ext == ".mat" || ext == ".unity") n = n.Substring(0, n.Length - ext.Length);
            if (!mLoader.Exists(n) && n.Contains("/")) n = n.Substring(n.LastIndexOf('/') + 1);
            return n;
        }
    }

    // The cache of downloaded asset bundles (the folders unpacked by AssetBundle.LoadFromFile/LoadFromMemory). As Unity's, it
    // belongs to the app: under the device's own folder (persistentDataPath/UnityCache/Shared, where Unity keeps it on Android).
    public static class Caching
    {
        internal static string Folder { get { return Path.Combine(Application.persistentDataPath, "UnityCache", "Shared"); } }

        public static bool ClearCache()
        {
            // This always returns true, even while bundles are loaded from the folder; Unity's
            // returns false while cache files are in use.
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get { return asset == null ? new Object[0] : new Object[] { asset }; } }
    }
}
