// Stands in for the spine-csharp 3.x data types (Spine.Skeleton, SkeletonData, Event, AtlasPage): animation names, durations and keyed events read from a skeleton's JSON export.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Spine
{
	public class Skeleton
	{
		public SkeletonData Data { get; private set; }
		public float Time { get; set; }

		public Skeleton(SkeletonData data)
		{
			Data = data;
		}

		public void Update(float delta)
		{
			Time += delta;
		}
	}

	public class SkeletonData
	{
		// How long an animation the data does not list plays (there is no skeleton export to read its length from).
		internal const float UnknownAnimationDuration = 1f;

		readonly Dictionary<string, SpineClip> mClips = new Dictionary<string, SpineClip>();

		public string Name { get; private set; }

		/// <summary>
		/// spine-csharp fills a parameterless SkeletonData through SkeletonJson; this stub reads
		/// only animation names, durations and events from the JSON.
		/// </summary>
		public SkeletonData(string name, string json)
		{
			Name = name;
			JObject animations = string.IsNullOrEmpty(json) ? null : JObject.Parse(json)["animations"] as JObject;
			if (animations == null)
				return;
			foreach (JProperty animation in animations.Properties())
			{
				SpineClip clip = new SpineClip(animation.Name, MaxTime(animation.Value));
				JArray events = animation.Value["events"] as JArray;
				if (events != null)
				{
					foreach (JToken e in events)
						clip.Events.Add(new Event((float)e.Value<double?>("time").GetValueOrDefault(), e.Value<string>("name"))
						{
							Int = e.Value<int?>("int").GetValueOrDefault(),
							Float = (float)e.Value<double?>("float").GetValueOrDefault(),
							String = e.Value<string>("string")
						});
					clip.Events.Sort(delegate(Event a, Event b) { return a.Time.CompareTo(b.Time); });
				}
				mClips[animation.Name] = clip;
			}
		}

		internal SpineClip FindClip(string animationName)
		{
			SpineClip clip;
			if (!mClips.TryGetValue(animationName, out clip))
			{
				// spine-csharp's SetAnimation throws ArgumentException for a name the data lacks;
				// here a one-second clip is made and kept instead.
				clip = new SpineClip(animationName, UnknownAnimationDuration);
				mClips[animationName] = clip;
			}
			return clip;
		}

		// An animation lasts until its last key: the largest "time" anywhere in its timelines.
		static float MaxTime(JToken token)
		{
			float max = 0f;
			JObject obj = token as JObject;
			if (obj != null)
			{
				foreach (JProperty p in obj.Properties())
				{
					if (p.Name == "time" && (p.Value.Type == JTokenType.Float || p.Value.Type == JTokenType.Integer))
						max = Math.Max(max, (float)p.Value);
					else
						max = Math.Max(max, MaxTime(p.Value));
				}
			}
			else if (token is JArray)
			{
				foreach (JToken child in (JArray)token)
					max = Math.Max(max, MaxTime(child));
			}
			return max;
		}
	}

	internal class SpineClip
	{
		public string Name;
		public float Duration;
		public List<Event> Events = new List<Event>();

		public SpineClip(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}
	}

	public class Event
	{
		public string Name { get; private set; }
		public float Time { get; private set; }
		public int Int { get; set; }
		public float Float { get; set; }
		public string String { get; set; }

		public Event(float time, string name)
		{
			Time = time;
			Name = name;
		}

		public override string ToString()
		{
			return Name;
		}
	}

	public class AtlasPage
	{
		public string name;
		public object rendererObject;
		public int width, height;
	}
}
