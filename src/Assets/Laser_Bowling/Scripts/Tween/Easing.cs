/*
 * Maps each EaseType to a curve from Ease, or to a linear curve for types not listed, and wraps it
 * as a function of start, end and progress. RedTween calls the result with 0 and 1 to ease a
 * step's progress, and EaseVector applies one such function to each axis of a vector.
 */
using UnityEngine;

// Easing curves by EaseType as value functions: from start to end at progress t (0..1).
public static class Easing
{
	public delegate float Function(float start, float end, float t);

	/// <summary>
	/// Progress is clamped to 0..1 and passed as time with duration 1, start as base and end minus
	/// start as change: linear from 2 to 10 at t 0.25 gives 8 × 0.25 + 2 = 4.
	/// </summary>
	public static Function EaseFunction(EaseType type)
	{
		EaseFuntion curve = Curve(type);
		return delegate(float start, float end, float t)
		{
			return curve(Mathf.Clamp01(t), start, end - start, 1f);
		};
	}

	public static Vector3 EaseVector(Function function, Vector3 from, Vector3 to, float t)
	{
		return new Vector3(function(from.x, to.x, t), function(from.y, to.y, t), function(from.z, to.z, t));
	}

	private static EaseFuntion Curve(EaseType type)
	{
		switch (type)
		{
			case EaseType.EaseInQuad:      return Ease.QuadEaseIn;
			case EaseType.EaseOutQuad:     return Ease.QuadEaseOut;
			case EaseType.EaseInOutQuad:   return Ease.QuadEaseInOut;
			case EaseType.EaseInCubic:     return Ease.CubicEaseIn;
			case EaseType.EaseOutCubic:    return Ease.CubicEaseOut;
			case EaseType.EaseInOutCubic:  return Ease.CubicEaseInOut;
			case EaseType.EaseInQuart:     return Ease.QuartEaseIn;
			case EaseType.EaseOutQuart:    return Ease.QuartEaseOut;
			case EaseType.EaseInOutQuart:  return Ease.QuartEaseInOut;
			case EaseType.EaseOutQuint:    return Ease.QuintEaseOut;
			case EaseType.EaseInOutQuint:  return Ease.QuintEaseInOut;
			case EaseType.EaseInSine:      return Ease.SineEaseIn;
			case EaseType.EaseOutSine:     return Ease.SineEaseOut;
			case EaseType.EaseInOutSine:   return Ease.SineEaseInOut;
			// Both enum names give the same curve.
			case EaseType.EaseOutExpo:
			case EaseType.ExpoEaseOut:     return Ease.ExpoEaseOut;
			case EaseType.EaseInBack:      return Ease.BackEaseIn;
			case EaseType.EaseOutBack:     return Ease.BackEaseOut;
			case EaseType.EaseOutElastic:  return Ease.ElasticEaseOut;
			case EaseType.EaseOutBounce:   return Ease.BounceEaseOut;
			default:                       return Linear;
		}
	}

	/// <summary>
	/// Change times elapsed over duration, plus the start.
	/// </summary>
	private static float Linear(float t, float b, float c, float d)
	{
		return c * t / d + b;
	}
}
