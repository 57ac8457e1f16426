/*
 * Hands out Spine animation instances, reusing idle ones from a pool per prefab name and otherwise
 * instantiating the prefab from Resources. Returned instances are reset, deactivated and parked
 * under a DontDestroyOnLoad parent until reused. Pools are created only on return, so the first
 * GetSpineAnim for a name always instantiates.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pools the Spine animation prefabs (Resources/spine/prefabs/&lt;name&gt;): GetSpineAnim hands out an idle
/// instance (or makes one), ReturnSpineAnim resets it and puts it back.
/// </summary>
public class SpineAnimManager
{
	private const string kSpinePrefabFolder = "spine/prefabs/";

	private static SpineAnimManager _instance;

	private Dictionary<string, List<SpineAnim>> mPools = new Dictionary<string, List<SpineAnim>>();
	private GameObject mPoolParent;

	public static SpineAnimManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SpineAnimManager();
			}
			return _instance;
		}
	}

	public bool Initialize()
	{
		if (mPoolParent == null)
		{
			mPoolParent = new GameObject("SpineAnimPool");
			Object.DontDestroyOnLoad(mPoolParent);
		}
		return true;
	}

	public SpineAnim GetSpineAnim(string prefab, Transform parent = null, bool worldPositionStays = true)
	{
		SpineAnim anim = null;
		List<SpineAnim> pool;
		if (mPools.TryGetValue(prefab, out pool))
		{
			// Takes from the end of the pool and drops entries whose object was destroyed while
			// pooled.
			while (anim == null && pool.Count > 0)
			{
				anim = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);
				if (anim.GameObj == null)
				{
					anim = null;
				}
			}
		}

		if (anim == null)
		{
			GameObject source = Resources.Load<GameObject>(kSpinePrefabFolder + prefab);
			if (source == null)
			{
				Logger.Log("Error! Could not find spine prefab " + kSpinePrefabFolder + prefab, 3, LogTag.FileLoading);
				return null;
			}
			GameObject obj = Object.Instantiate(source);
			obj.name = prefab;
			anim = new SpineAnim(prefab, obj);
		}

		// With parent null the object moves to the scene root, out of the pool parent.
		anim.GameObj.transform.SetParent(parent, worldPositionStays);
		anim.GameObj.SetActive(true);
		return anim;
	}

	public void ReturnSpineAnim(SpineAnim anim)
	{
		if (anim == null || anim.GameObj == null)
		{
			return;
		}

		List<SpineAnim> pool;
		if (!mPools.TryGetValue(anim.Name, out pool))
		{
			pool = new List<SpineAnim>();
			mPools.Add(anim.Name, pool);
		}
		// A second return of the same instance is ignored, so it is not reset again or listed
		// twice.
		if (pool.Contains(anim))
		{
			return;
		}

		anim.Reset();
		anim.GameObj.SetActive(false);
		if (mPoolParent == null)
		{
			Initialize();
		}
		anim.GameObj.transform.SetParent(mPoolParent.transform, false);
		pool.Add(anim);
	}
}
