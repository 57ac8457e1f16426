// Stand-in for UnityEngine.SceneManagement (scenes by name: loaded from the host's builder, a scene prefab file or a loaded asset bundle).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int sNextHandle;
        public readonly int handle = ++sNextHandle;
        public string name;
        public bool isLoaded;
        public readonly List<Transform> roots = new List<Transform>();
    }

    public struct Scene
    {
        internal SceneData mData;
        internal Scene(SceneData data) { mData = data; }

        public string name { get { return mData != null ? mData.name : null; } }
        public bool isLoaded { get { return mData != null && mData.isLoaded; } }
        public bool IsValid() { return mData != null; }
        public int handle { get { return mData != null ? mData.handle : 0; } }
        public int rootCount { get { return mData != null ? mData.roots.Count : 0; } }
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> l = new List<GameObject>();
            if (mData != null) foreach (Transform t in mData.roots) if (!t.mDestroyed) l.Add(t.mGameObject);
            return l.ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.mData == b.mData; }
        public static bool operator !=(Scene a, Scene b) { return a.mData != b.mData; }
        public override bool Equals(object o) { return o is Scene && ((Scene)o).mData == mData; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal static readonly List<SceneData> sScenes = new List<SceneData>();
        internal static readonly SceneData sDontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
        internal static SceneData sActive;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static SceneData Active
        {
            get
            {
                if (sActive == null) { sActive = new SceneData { name = "Untitled", isLoaded = true }; sScenes.Add(sActive); }
                return sActive;
            }
        }

        public static int sceneCount { get { return sScenes.Count; } }
        public static Scene GetActiveScene() { return new Scene(Active); }
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.mData == null || !scene.mData.isLoaded) return false;
            sActive = scene.mData;
            return true;
        }
        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in sScenes) if (s.name == name) return new Scene(s);
            return new Scene();
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Unity completes LoadScene in the next frame; outside a frame (host start-up) it loads now.
            if (Engine.sInFrame) Engine.sEndOfFrameActions.Add(delegate { DoLoad(sceneName, mode); });
            else DoLoad(sceneName, mode);
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            op.mOnActivate = delegate { DoLoad(sceneName, mode); };
            Engine.AddOperation(op);
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.mData == null || !scene.mData.isLoaded) return null;
            AsyncOperation op = new AsyncOperation();
            op.mOnActivate = delegate { Unload(scene.mData); };
            Engine.AddOperation(op);
            return op;
        }

        static void Unload(SceneData s)
        {
            foreach (Transform t in s.roots.ToArray()) Engine.DestroyNow(t.mGameObject);
            s.isLoaded = false;
            sScenes.Remove(s);
            if (sActive == s) sActive = sScenes.Count > 0 ? sScenes[0] : null;
        }

        internal static void DoLoad(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                // In Single mode every open scene is unloaded before the name is looked up, so a
                // name that cannot be found leaves no scene open; Unity checks the name first and
                // keeps the current scenes.
                foreach (SceneData s in sScenes.ToArray()) Unload(s);
                sActive = null;
            }
            SceneData data = new SceneData { name = name, isLoaded = true };
            sScenes.Add(data);
            SceneData previous = sActive;
            sActive = data;
            bool built = PlayerHost.SceneBuilder != null && PlayerHost.SceneBuilder(name);
            if (!built && !Resources.InstantiateScene(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                Unload(data);
                sActive = previous;
                return;
            }
            if (mode == LoadSceneMode.Additive && previous != null) sActive = previous;
            if (sceneLoaded != null) sceneLoaded(new Scene(data), mode);
        }
    }
}
