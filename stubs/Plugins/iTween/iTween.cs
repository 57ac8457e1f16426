// Stands in for iTween (Pixelplacement): MoveTo, ScaleTo and ValueTo tweens as components on their target, stepped each frame by Time.deltaTime, with callbacks sent by method name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// This enum has only the quad to circ families and linear; iTween's EaseType also has spring,
	/// bounce, back, elastic and punch eases.
	/// </summary>
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		linear
	}

	static readonly List<iTween> sTweens = new List<iTween>();

	string mType;
	Hashtable mArgs;
	float mDuration, mDelay, mElapsed;
	EaseType mEase;
	bool mLocal, mStarted, mDone;
	Vector3 mFrom, mTo;
	Vector3[] mPath;
	float mFromValue, mToValue;

	#region API

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length; i += 2)
			table.Add(args[i], args[i + 1]);
		return table;
	}

	// Keys: position or path (+ movetopath, orienttopath), islocal, time, delay, easetype, name, onupdate/oncomplete (+ target, params).
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "move");
	}

	// Keys: scale, time, delay, easetype, name, onupdate/oncomplete (+ target, params).
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "scale");
	}

	// Keys: from, to (numbers), time, delay, easetype, name, onupdate (gets the value), oncomplete (+ target, params).
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "value");
	}

	public static void StopByName(string name)
	{
		foreach (iTween tween in sTweens.ToArray())
		{
			if (name == tween.mArgs["name"] as string)
				tween.Stop();
		}
	}

	// The point at percent (0..1) along the Catmull-Rom curve through path.
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		if (path.Length < 2)
			return path[0];
		return Interp(ControlPoints(path), percent);
	}

	public static float PathLength(Vector3[] path)
	{
		if (path.Length < 2)
			return 0f;
		Vector3[] points = ControlPoints(path);
		Vector3 previous = Interp(points, 0f);
		int steps = path.Length * 20;
		float length = 0f;
		for (int i = 1; i <= steps; i++)
		{
			Vector3 point = Interp(points, (float)i / steps);
			length += Vector3.Distance(previous, point);
			previous = point;
		}
		return length;
	}

	#endregion

	#region Tween

	static void Launch(GameObject target, Hashtable args, string type)
	{
		if (target == null || args == null)
			return;
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry entry in args)
			clean[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
		iTween tween = target.AddComponent<iTween>();
		tween.mType = type;
		tween.mArgs = clean;
		// Only time and delay set the pacing here; iTween's speed, looptype and ignoretimescale
		// keys are not read, so every tween plays once on scaled time.
		tween.mDuration = clean.ContainsKey("time") ? Convert.ToSingle(clean["time"]) : 1f;
		tween.mDelay = clean.ContainsKey("delay") ? Convert.ToSingle(clean["delay"]) : 0f;
		tween.mLocal = clean.ContainsKey("islocal") && (bool)clean["islocal"];
		tween.mEase = ParseEase(clean["easetype"]);
		sTweens.Add(tween);
	}

	static EaseType ParseEase(object value)
	{
		if (value is EaseType)
			return (EaseType)value;
		EaseType ease;
		if (value is string && Enum.TryParse((string)value, true, out ease))
			return ease;
		return EaseType.easeOutExpo;
	}

	void Update()
	{
		if (mArgs == null || mDone)
			return;
		if (!mStarted)
		{
			mDelay -= Time.deltaTime;
			if (mDelay > 0f)
				return;
			Begin();
		}
		mElapsed += Time.deltaTime;
		float percent = mDuration <= 0f ? 1f : Mathf.Clamp01(mElapsed / mDuration);
		Apply(percent);
		if (percent >= 1f)
		{
			mDone = true;
			Callback("oncomplete", mArgs["oncompleteparams"]);
			Stop();
		}
	}

	// Takes the start values when the tween starts (after its delay); a newer move or scale on the same object replaces an older one.
	void Begin()
	{
		mStarted = true;
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other != this && other.mStarted && !other.mDone && other.mType == mType && mType != "value")
				other.Stop();
		}
		Transform t = transform;
		if (mType == "move")
		{
			mFrom = mLocal ? t.localPosition : t.position;
			Vector3[] path = mArgs["path"] as Vector3[];
			if (path != null)
			{
				if (!mArgs.ContainsKey("movetopath") || (bool)mArgs["movetopath"])
				{
					Vector3[] withStart = new Vector3[path.Length + 1];
					withStart[0] = mFrom;
					Array.Copy(path, 0, withStart, 1, path.Length);
					path = withStart;
				}
				mPath = path.Length < 2 ? null : ControlPoints(path);
				mTo = path[path.Length - 1];
			}
			else
			{
				mTo = TargetVector(mArgs["position"], mFrom, true);
			}
		}
		else if (mType == "scale")
		{
			mFrom = t.localScale;
			mTo = TargetVector(mArgs["scale"], mFrom, false);
		}
		else
		{
			// Here from and to must convert to a float; iTween's ValueTo also tweens Vector2,
			// Vector3, Color and Rect values.
			mFromValue = Convert.ToSingle(mArgs["from"]);
			mToValue = Convert.ToSingle(mArgs["to"]);
		}
	}

	/// <summary>
	/// iTween also reads single-axis x, y and z keys for these tweens; this stub reads only a
	/// Vector3 or a Transform and otherwise keeps the current value.
	/// </summary>
	Vector3 TargetVector(object value, Vector3 current, bool position)
	{
		if (value is Vector3)
			return (Vector3)value;
		Transform other = value as Transform;
		if (other != null)
			return position ? (mLocal ? other.localPosition : other.position) : other.localScale;
		return current;
	}

	void Apply(float percent)
	{
		float eased = Ease(mEase, percent);
		Transform t = transform;
		object updateValue = mArgs["onupdateparams"];
		if (mType == "move")
		{
			Vector3 position = mPath != null ? Interp(mPath, eased) : Vector3.LerpUnclamped(mFrom, mTo, eased);
			if (mLocal)
				t.localPosition = position;
			else
				t.position = position;
			if (mPath != null && mArgs.ContainsKey("orienttopath") && (bool)mArgs["orienttopath"])
			{
				Vector3 ahead = Interp(mPath, Mathf.Min(1f, eased + 0.05f));
				if (ahead != position)
					t.LookAt(mLocal && t.parent != null ? t.parent.TransformPoint(ahead) : ahead);
			}
		}
		else if (mType == "scale")
		{
			t.localScale = Vector3.LerpUnclamped(mFrom, mTo, eased);
		}
		else
		{
			updateValue = percent >= 1f ? mToValue : mFromValue + (mToValue - mFromValue) * eased;
		}
		Callback("onupdate", updateValue);
	}

	// A callback is a method name sent to its target object (default: the tweened one) or an Action<object>.
	void Callback(string key, object value)
	{
		object callback = mArgs[key];
		Action<object> action = callback as Action<object>;
		if (action != null)
		{
			action(value);
			return;
		}
		string method = callback as string;
		if (string.IsNullOrEmpty(method))
			return;
		GameObject target = mArgs.ContainsKey(key + "target") ? mArgs[key + "target"] as GameObject : gameObject;
		if (target != null)
			target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	void Stop()
	{
		mDone = true;
		sTweens.Remove(this);
		Destroy(this);
	}

	void OnDestroy()
	{
		sTweens.Remove(this);
	}

	#endregion

	#region Curves

	static Vector3[] ControlPoints(Vector3[] path)
	{
		Vector3[] points = new Vector3[path.Length + 2];
		Array.Copy(path, 0, points, 1, path.Length);
		int last = points.Length - 1;
		points[0] = points[1] + (points[1] - points[2]);
		points[last] = points[last - 1] + (points[last - 1] - points[last - 2]);
		if (points[1] == points[last - 1])
		{
			points[0] = points[last - 2];
			points[last] = points[2];
		}
		return points;
	}

	static Vector3 Interp(Vector3[] pts, float t)
	{
		int sections = pts.Length - 3;
		int current = Math.Min((int)Math.Floor(t * sections), sections - 1);
		if (current < 0)
			current = 0;
		float u = t * sections - current;
		Vector3 a = pts[current], b = pts[current + 1], c = pts[current + 2], d = pts[current + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeInOutQuad: return InOut(t, 2);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3);
			case EaseType.easeInOutCubic: return InOut(t, 3);
			case EaseType.easeInQuart: return Mathf.Pow(t, 4);
			case EaseType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4);
			case EaseType.easeInOutQuart: return InOut(t, 4);
			case EaseType.easeInQuint: return Mathf.Pow(t, 5);
			case EaseType.easeOutQuint: return 1f - Mathf.Pow(1f - t, 5);
			case EaseType.easeInOutQuint: return InOut(t, 5);
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
			case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
			case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f) return t;
				return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
			case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
			default:
				return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
		}
	}

	static float InOut(float t, int power)
	{
		return t < 0.5f ? 0.5f * Mathf.Pow(2f * t, power) : 1f - 0.5f * Mathf.Pow(2f - 2f * t, power);
	}

	#endregion
}
