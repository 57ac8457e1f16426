/// <summary>
/// Skeleton animator contract: its Skeleton, a LateUpdate entry, and three bone-update events that
/// receive the renderer.
/// </summary>
public delegate void UpdateBonesDelegate(SkeletonRenderer skeletonRenderer);

public interface ISkeletonAnimation
{
	event UpdateBonesDelegate UpdateLocal;
	event UpdateBonesDelegate UpdateWorld;
	event UpdateBonesDelegate UpdateComplete;

	void LateUpdate();

	Spine.Skeleton Skeleton { get; }
}
