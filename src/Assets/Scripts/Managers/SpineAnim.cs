/*
 * Wraps one SkeletonAnimation found under the given object: plays animations on track 0, runs a
 * one-shot done callback when that track completes, and runs actions once when a named Spine event
 * fires. State() hooks the completion and event handlers to whichever AnimationState the skeleton
 * holds at that moment, and both handlers ignore any other state. Reset clears callbacks, actions,
 * speed, looping and tracks so the same instance can be played again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One pooled instance of a Spine prefab (from SpineAnimManager): plays its animations on track 0 with a done
/// callback, runs one-shot actions on its keyed events, and sets its speed, depth and layer.
/// </summary>
public class SpineAnim
{
	private string mName;
	private GameObject mGameObj;
	private SkeletonAnimation mSkeleton;
	private Spine.AnimationState mHooked;
	private Action mOnDone;
	private Dictionary<string, List<Action>> mEventActions = new Dictionary<string, List<Action>>();

	public SpineAnim(string name, GameObject gameObj)
	{
		mName = name;
		mGameObj = gameObj;
		// Inactive children are searched too; with no SkeletonAnimation found, every play call
		// completes at once.
		mSkeleton = gameObj.GetComponentInChildren<SkeletonAnimation>(true);
	}

	public string Name
	{
		get { return mName; }
	}

	public GameObject GameObj
	{
		get { return mGameObj; }
	}

	public void PlayAnimation(string animation, bool loop = false, Action onDone = null, float? speed = null)
	{
		Spine.AnimationState state = State();
		if (state == null)
		{
			Logger.Log("SpineAnim " + mName + " has no SkeletonAnimation to play " + animation, 2, LogTag.Default);
			if (onDone != null)
			{
				// The callback still runs, so a caller waiting on it is not left hanging.
				onDone();
			}
			return;
		}

		// Without a speed the current timeScale is kept, including one set by an earlier call.
		if (speed.HasValue)
		{
			mSkeleton.timeScale = speed.Value;
		}
		mSkeleton.loop = loop;
		// The previous callback is dropped before the new animation starts and the new one is set
		// only afterwards, so neither runs for a completion raised while the animation is being
		// switched.
		mOnDone = null;
		state.SetAnimation(0, animation, loop);
		mOnDone = onDone;
	}

	public void ActionOnEvent(string eventName, Action action)
	{
		List<Action> actions;
		if (!mEventActions.TryGetValue(eventName, out actions))
		{
			actions = new List<Action>();
			mEventActions.Add(eventName, actions);
		}
		actions.Add(action);
		// Hooks the handlers now, so an event can reach this action before any PlayAnimation call.
		State();
	}

	public void SetSpeed(float speed)
	{
		if (mSkeleton != null)
		{
			mSkeleton.timeScale = speed;
		}
	}

	public void SetDepth(int depth)
	{
		Renderer[] renderers = mGameObj.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; ++i)
		{
			renderers[i].sortingOrder = depth;
		}
	}

	public void SetLayer(int layer)
	{
		Transform[] nodes = mGameObj.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < nodes.Length; ++i)
		{
			nodes[i].gameObject.layer = layer;
		}
	}

	public void SetAnimationTime(float time)
	{
		Spine.AnimationState state = State();
		Spine.TrackEntry entry = state != null ? state.GetCurrent(0) : null;
		if (entry != null)
		{
			entry.Time = time;
		}
	}

	public void Loop(bool loop)
	{
		if (mSkeleton == null)
		{
			return;
		}
		mSkeleton.loop = loop;
		// Both the skeleton's loop setting and the running track are changed, so the switch takes
		// effect without restarting the animation.
		Spine.TrackEntry entry = State().GetCurrent(0);
		if (entry != null)
		{
			entry.Loop = loop;
		}
	}

	public void Reset()
	{
		mOnDone = null;
		mEventActions.Clear();
		if (mSkeleton != null)
		{
			mSkeleton.timeScale = 1f;
			mSkeleton.loop = false;
			// Clearing the tracks stops the current animation, and the handlers stay hooked to the
			// state.
			State().ClearTracks();
		}
	}

	// The skeleton makes a new AnimationState when it is rebuilt: listen to the one it has now.
	private Spine.AnimationState State()
	{
		if (mSkeleton == null)
		{
			return null;
		}

		Spine.AnimationState state = mSkeleton.state;
		// Handlers on a replaced state are not removed; the state check in HandleComplete and
		// HandleEvent keeps them silent.
		if (state != mHooked)
		{
			mHooked = state;
			state.Complete += HandleComplete;
			state.Event += HandleEvent;
		}
		return state;
	}

	private void HandleComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (state != mHooked || trackIndex != 0 || mOnDone == null)
		{
			return;
		}
		// One-shot: cleared before it runs, so a looping animation calls it on its first
		// completion only, and the callback can start another animation with its own callback.
		Action done = mOnDone;
		mOnDone = null;
		done();
	}

	private void HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		List<Action> actions;
		// Events are matched by their string form against the names given to ActionOnEvent.
		if (state != mHooked || !mEventActions.TryGetValue(e.ToString(), out actions))
		{
			return;
		}
		// The whole list is removed before it runs, so each action fires once; an action that
		// registers the same event again goes into a new list for a later firing.
		mEventActions.Remove(e.ToString());
		for (int i = 0; i < actions.Count; ++i)
		{
			if (actions[i] != null)
			{
				actions[i]();
			}
		}
	}
}
