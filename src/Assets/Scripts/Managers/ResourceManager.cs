/*
 * Loads GameObject prefabs from Resources, caches them by name and creates instances, reusing idle
 * instances for names that have a pool. Pools exist only for names passed to PoolResource.
 * mPooledObjects records each instance created or pooled under such a name, so Destroy can return
 * it to its pool without being told the name. Idle instances wait inactive under a
 * DontDestroyOnLoad parent, which is created on first need if Initialize was not called. Sprites
 * and materials are loaded from their folders and cached the same way.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Creates the game's objects from their Resources prefabs (looked up by name in Prefabs/, Game/ and Game/FX/),
/// keeps pools of inactive instances for the resources the game pools (PoolResource) and hands out the
/// sprites (Game/Sprites/) and materials (Materials/) the code asks for by name.
/// </summary>
public class ResourceManager
{
	/// <summary>
	/// Searched in this order and the first folder holding the name wins, e.g. "Bomb" tries
	/// Prefabs/Bomb, then Game/Bomb, then Game/FX/Bomb.
	/// </summary>
	private static readonly string[] kPrefabFolders = { "Prefabs/", "Game/", "Game/FX/" };
	private const string kSpriteFolder = "Game/Sprites/";
	private const string kMaterialFolder = "Materials/";

	private static ResourceManager _instance;

	private Dictionary<string, GameObject> mPrefabs = new Dictionary<string, GameObject>();
	private Dictionary<string, Sprite> mSprites = new Dictionary<string, Sprite>();
	private Dictionary<string, Material> mMaterials = new Dictionary<string, Material>();
	private Dictionary<string, List<GameObject>> mPools = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Maps an instance to its pool name for objects created or pooled while their name has a pool;
	/// ReleaseObject reads it before it looks at the caller's tag.
	/// </summary>
	private Dictionary<GameObject, string> mPooledObjects = new Dictionary<GameObject, string>();
	private GameObject mPoolParent;

	public static ResourceManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ResourceManager();
			}
			return _instance;
		}
	}

	public bool Initialize()
	{
		if (mPoolParent == null)
		{
			mPoolParent = new GameObject("ResourcePool");
			Object.DontDestroyOnLoad(mPoolParent);
		}
		return true;
	}

	#region Prefabs

	public GameObject GetPrefab(string name)
	{
		GameObject prefab;
		// The != null check uses Unity's equality, so a cached prefab that has since been unloaded
		// is looked up again.
		if (mPrefabs.TryGetValue(name, out prefab) && prefab != null)
		{
			return prefab;
		}

		for (int i = 0; i < kPrefabFolders.Length && prefab == null; ++i)
		{
			prefab = Resources.Load<GameObject>(kPrefabFolders[i] + name);
		}
		if (prefab == null)
		{
			Logger.Log("Error! ResourceManager could not find prefab " + name, 3, LogTag.FileLoading);
			return null;
		}
		mPrefabs[name] = prefab;
		return prefab;
	}

	public static GameObject Create(string name)
	{
		return Instance.CreateObject(name);
	}

	public static GameObject Create(string name, Vector3 position)
	{
		GameObject obj = Instance.CreateObject(name);
		if (obj != null)
		{
			obj.transform.position = position;
		}
		return obj;
	}

	public static void Destroy(GameObject obj)
	{
		Destroy(obj, null);
	}

	public static void Destroy(GameObject obj, string resourceTag)
	{
		if (obj == null)
		{
			return;
		}
		Instance.ReleaseObject(obj, resourceTag);
	}

	/// <summary>
	/// Pops idle instances from the end of the pool and skips any destroyed elsewhere. With none
	/// left it instantiates the prefab, and it tracks the new instance only when a pool exists for
	/// the name, so a later Destroy returns it to the pool.
	/// </summary>
	private GameObject CreateObject(string name)
	{
		List<GameObject> pool;
		if (mPools.TryGetValue(name, out pool))
		{
			while (pool.Count > 0)
			{
				GameObject pooled = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);
				if (pooled != null)
				{
					// Moves the instance from the pool parent to the scene root; Create(name,
					// position) sets the position only after this, while the object is already
					// active.
					pooled.transform.SetParent(null, false);
					pooled.SetActive(true);
					return pooled;
				}
			}
		}

		GameObject prefab = GetPrefab(name);
		if (prefab == null)
		{
			return null;
		}

		GameObject obj = Object.Instantiate(prefab);
		obj.name = name;
		if (pool != null)
		{
			mPooledObjects[obj] = name;
		}
		return obj;
	}

	private void ReleaseObject(GameObject obj, string resourceTag)
	{
		string name;
		// The name recorded at creation wins over resourceTag; the tag lets an untracked object
		// join an existing pool.
		if (!mPooledObjects.TryGetValue(obj, out name))
		{
			name = resourceTag;
		}

		List<GameObject> pool;
		if (name == null || !mPools.TryGetValue(name, out pool))
		{
			mPooledObjects.Remove(obj);
			Object.Destroy(obj);
			return;
		}

		mPooledObjects[obj] = name;
		obj.SetActive(false);
		obj.transform.SetParent(PoolParent.transform, false);
		// Stops a double release from listing the same instance twice, which would hand it out to
		// two callers.
		if (!pool.Contains(obj))
		{
			pool.Add(obj);
		}
	}

	#endregion

	#region Pools

	private GameObject PoolParent
	{
		get
		{
			if (mPoolParent == null)
			{
				Initialize();
			}
			return mPoolParent;
		}
	}

	/// <summary>
	/// Tops the pool up to count, so a count at or below its size adds nothing. The pool is
	/// registered even when the prefab is missing.
	/// </summary>
	public void PoolResource(string name, int count)
	{
		List<GameObject> pool;
		if (!mPools.TryGetValue(name, out pool))
		{
			pool = new List<GameObject>();
			mPools.Add(name, pool);
		}

		GameObject prefab = GetPrefab(name);
		if (prefab == null)
		{
			return;
		}

		while (pool.Count < count)
		{
			GameObject obj = Object.Instantiate(prefab, PoolParent.transform, false);
			obj.name = name;
			obj.SetActive(false);
			mPooledObjects[obj] = name;
			pool.Add(obj);
		}
	}

	public void ClearPooledResource(string name)
	{
		List<GameObject> pool;
		if (!mPools.TryGetValue(name, out pool))
		{
			return;
		}
		mPools.Remove(name);

		for (int i = 0; i < pool.Count; ++i)
		{
			if (pool[i] != null)
			{
				Object.Destroy(pool[i]);
			}
		}

		// The keys are copied because removing from the dictionary while enumerating it would
		// throw. Active instances of the name are untracked as well, so a later Destroy of them
		// destroys them outright.
		List<GameObject> tracked = new List<GameObject>(mPooledObjects.Keys);
		for (int i = 0; i < tracked.Count; ++i)
		{
			if (tracked[i] == null || mPooledObjects[tracked[i]] == name)
			{
				mPooledObjects.Remove(tracked[i]);
			}
		}
	}

	#endregion

	#region Assets

	public static Sprite GetSprite(string name)
	{
		Sprite sprite;
		if (Instance.mSprites.TryGetValue(name, out sprite) && sprite != null)
		{
			return sprite;
		}
		sprite = Resources.Load<Sprite>(kSpriteFolder + name);
		if (sprite == null)
		{
			Logger.Log("Warning! ResourceManager could not find sprite " + name, 2, LogTag.FileLoading);
			return null;
		}
		Instance.mSprites[name] = sprite;
		return sprite;
	}

	public static Material GetMaterial(string name)
	{
		Material material;
		if (Instance.mMaterials.TryGetValue(name, out material) && material != null)
		{
			return material;
		}
		material = Resources.Load<Material>(kMaterialFolder + name);
		if (material == null)
		{
			Logger.Log("Warning! ResourceManager could not find material " + name, 2, LogTag.FileLoading);
			return null;
		}
		Instance.mMaterials[name] = material;
		return material;
	}

	#endregion
}
