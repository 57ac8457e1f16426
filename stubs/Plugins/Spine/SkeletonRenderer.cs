// Stands in for spine-unity's SkeletonRenderer component: builds the Skeleton from its SkeletonDataAsset; its MeshRenderer (sorting, layer) sits beside it, no mesh is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SkeletonRenderer : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;

	[System.NonSerialized]
	public Spine.Skeleton skeleton;

	[System.NonSerialized]
	public bool valid;

	public virtual void Awake()
	{
		if (!valid)
			Reset();
	}

	// Rebuilds the skeleton from the data asset, dropping any pose and state it had.
	public virtual void Reset()
	{
		// spine-unity stays invalid without an asset; this builds an empty skeleton instead.
		Spine.SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new Spine.SkeletonData(name, null);
		skeleton = new Spine.Skeleton(data);
		valid = true;
	}
}
