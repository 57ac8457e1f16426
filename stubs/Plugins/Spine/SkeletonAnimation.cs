// Stands in for spine-unity's SkeletonAnimation component: an AnimationState on track 0 set through AnimationName, advanced each frame by Time.deltaTime * timeScale.
using UnityEngine;

public class SkeletonAnimation : SkeletonRenderer
{
	public float timeScale = 1f;
	public bool loop;

	[SerializeField]
	private string _animationName;

	Spine.AnimationState mState;

	public Spine.AnimationState state
	{
		get
		{
			if (!valid)
				Reset();
			return mState;
		}
	}

	// Setting the name already playing does nothing; setting another starts it on track 0 from its beginning.
	public string AnimationName
	{
		get
		{
			Spine.TrackEntry entry = valid ? mState.GetCurrent(0) : null;
			return entry == null ? null : entry.AnimationName;
		}
		set
		{
			if (_animationName == value)
				return;
			_animationName = value;
			if (!valid)
				return;
			if (string.IsNullOrEmpty(value))
				mState.ClearTrack(0);
			else
				mState.SetAnimation(0, value, loop);
		}
	}

	// Starts over: a new AnimationState that plays AnimationName from its first frame.
	public override void Reset()
	{
		base.Reset();
		mState = new Spine.AnimationState(skeleton.Data);
		if (!string.IsNullOrEmpty(_animationName))
		{
			mState.SetAnimation(0, _animationName, loop);
			Advance(0f);
		}
	}

	public virtual void Update()
	{
		Advance(Time.deltaTime);
	}

	void Advance(float deltaTime)
	{
		if (!valid)
			return;
		deltaTime *= timeScale;
		skeleton.Update(deltaTime);
		// Unlike spine-unity, the state is not applied to the skeleton afterwards.
		mState.Update(deltaTime);
	}
}
