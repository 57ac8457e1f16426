// Stands in for spine-unity's SkeletonDataAsset: the asset holding a skeleton's JSON export, read into SkeletonData once.
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject
{
	public TextAsset skeletonJSON;

	Spine.SkeletonData mData;

	public Spine.SkeletonData GetSkeletonData(bool quiet)
	{
		if (mData == null)
			mData = new Spine.SkeletonData(name, skeletonJSON != null ? skeletonJSON.text : null);
		return mData;
	}
}
