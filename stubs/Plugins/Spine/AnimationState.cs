// Stands in for the spine-csharp 3.0-3.4 AnimationState: tracks that advance with the given time and raise Start, Event, Complete and End (the pre-3.5 delegates).
using System.Collections.Generic;

namespace Spine
{
	public class TrackEntry
	{
		internal readonly SpineClip Clip;
		internal float LastTime = -1f;

		public string AnimationName { get { return Clip.Name; } }
		public bool Loop { get; set; }
		public float Time { get; set; }
		public float EndTime { get; set; }
		public float TimeScale { get; set; }

		internal TrackEntry(SpineClip clip, bool loop)
		{
			Clip = clip;
			Loop = loop;
			EndTime = clip.Duration;
			TimeScale = 1f;
		}
	}

	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event StartEndDelegate Start;
		public event StartEndDelegate End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		readonly SkeletonData mData;
		readonly List<TrackEntry> mTracks = new List<TrackEntry>();

		public float TimeScale { get; set; }

		/// <summary>
		/// spine-csharp builds an AnimationState from an AnimationStateData, which also holds mix
		/// times; this stub takes SkeletonData and never crossfades between animations.
		/// </summary>
		public AnimationState(SkeletonData data)
		{
			mData = data;
			TimeScale = 1f;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < mTracks.Count ? mTracks[trackIndex] : null;
		}

		// Replacing a track's animation ends the one it was playing.
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry(mData.FindClip(animationName), loop);
			ClearTrack(trackIndex);
			while (mTracks.Count <= trackIndex)
				mTracks.Add(null);
			mTracks[trackIndex] = entry;
			if (Start != null)
				Start(this, trackIndex);
			return entry;
		}

		public void ClearTrack(int trackIndex)
		{
			if (trackIndex >= mTracks.Count || mTracks[trackIndex] == null)
				return;
			mTracks[trackIndex] = null;
			if (End != null)
				End(this, trackIndex);
		}

		public void ClearTracks()
		{
			for (int i = 0; i < mTracks.Count; i++)
				ClearTrack(i);
			mTracks.Clear();
		}

		// Advances every track: keyed events that the time passes fire, each finished pass fires Complete,
		// and a non-looping animation ends (End) on the update after it reached its end.
		public void Update(float delta)
		{
			// Update here only advances times and raises events; nothing is posed, and there is no
			// Apply(Skeleton) as in spine-csharp.
			delta *= TimeScale;
			for (int i = 0; i < mTracks.Count; i++)
			{
				TrackEntry entry = mTracks[i];
				if (entry == null)
					continue;
				if (!entry.Loop && entry.LastTime >= entry.EndTime)
				{
					ClearTrack(i);
					continue;
				}
				entry.Time += delta * entry.TimeScale;
				float last = entry.LastTime, now = entry.Time, end = entry.EndTime;
				FireEvents(i, entry, last, now);
				if (entry.Loop ? (end > 0f && last >= 0f && last % end > now % end) : (last < end && now >= end))
				{
					if (Complete != null)
						Complete(this, i, end > 0f ? (int)(now / end) : 1);
				}
				if (GetCurrent(i) == entry)
					entry.LastTime = now;
			}
		}

		void FireEvents(int trackIndex, TrackEntry entry, float last, float now)
		{
			if (Event == null || entry.Clip.Events.Count == 0)
				return;
			float end = entry.EndTime;
			if (entry.Loop && end > 0f)
			{
				float from = last < 0f ? -1f : last % end;
				float to = now % end;
				if (last >= 0f && (now - last >= end || from > to))
				{
					FireBetween(trackIndex, entry, from, end);
					from = -1f;
				}
				FireBetween(trackIndex, entry, from, to);
			}
			else
			{
				FireBetween(trackIndex, entry, last, now < end ? now : end);
			}
		}

		void FireBetween(int trackIndex, TrackEntry entry, float from, float to)
		{
			foreach (Event e in entry.Clip.Events)
			{
				if (e.Time > from && e.Time <= to && GetCurrent(trackIndex) == entry)
					Event(this, trackIndex, e);
			}
		}
	}
}
