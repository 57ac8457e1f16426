/*
 * Static easing curves: each maps elapsed time t of duration d to a value that starts at b and
 * reaches b + c. In variants shape the start, Out variants the end, and InOut variants split the
 * duration at d / 2 into an In half and an Out half. The functions keep no state.
 */
using UnityEngine;

// Robert Penner's easing curves as EaseFuntion(t, b, c, d): time t of duration d, from b by change c.
public static class Ease
{
	#region Quad
	public static float QuadEaseIn(float t, float b, float c, float d) { t /= d; return c * t * t + b; }
	public static float QuadEaseOut(float t, float b, float c, float d) { t /= d; return -c * t * (t - 2f) + b; }
	public static float QuadEaseInOut(float t, float b, float c, float d)
	{
		// Halving the duration makes t run 0 to 2: below 1 is the In half, above it t shifts back
		// for the Out half. At t = d, t becomes 1 and -c / 2 * (1 * -1 - 1) + b gives b + c.
		t /= d / 2f;
		if (t < 1f) return c / 2f * t * t + b;
		t -= 1f;
		return -c / 2f * (t * (t - 2f) - 1f) + b;
	}
	#endregion

	#region Cubic
	public static float CubicEaseIn(float t, float b, float c, float d) { t /= d; return c * t * t * t + b; }
	public static float CubicEaseOut(float t, float b, float c, float d) { t = t / d - 1f; return c * (t * t * t + 1f) + b; }
	public static float CubicEaseInOut(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if (t < 1f) return c / 2f * t * t * t + b;
		t -= 2f;
		return c / 2f * (t * t * t + 2f) + b;
	}
	#endregion

	#region Quart
	public static float QuartEaseIn(float t, float b, float c, float d) { t /= d; return c * t * t * t * t + b; }
	public static float QuartEaseOut(float t, float b, float c, float d) { t = t / d - 1f; return -c * (t * t * t * t - 1f) + b; }
	public static float QuartEaseInOut(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if (t < 1f) return c / 2f * t * t * t * t + b;
		t -= 2f;
		return -c / 2f * (t * t * t * t - 2f) + b;
	}
	#endregion

	#region Quint
	public static float QuintEaseIn(float t, float b, float c, float d) { t /= d; return c * t * t * t * t * t + b; }
	public static float QuintEaseOut(float t, float b, float c, float d) { t = t / d - 1f; return c * (t * t * t * t * t + 1f) + b; }
	public static float QuintEaseInOut(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if (t < 1f) return c / 2f * t * t * t * t * t + b;
		t -= 2f;
		return c / 2f * (t * t * t * t * t + 2f) + b;
	}
	#endregion

	#region Expo
	/// <summary>
	/// The t == 0 branch is needed because 2^(10 * -1) is 1/1024, not 0: without it the curve would
	/// start at b + c / 1024.
	/// </summary>
	public static float ExpoEaseIn(float t, float b, float c, float d) { return t == 0f ? b : c * Mathf.Pow(2f, 10f * (t / d - 1f)) + b; }
	/// <summary>
	/// Likewise 1 - 2^-10 misses 1, so t == d returns b + c exactly.
	/// </summary>
	public static float ExpoEaseOut(float t, float b, float c, float d) { return t == d ? b + c : c * (-Mathf.Pow(2f, -10f * t / d) + 1f) + b; }
	public static float ExpoEaseInOut(float t, float b, float c, float d)
	{
		if (t == 0f) return b;
		if (t == d) return b + c;
		t /= d / 2f;
		if (t < 1f) return c / 2f * Mathf.Pow(2f, 10f * (t - 1f)) + b;
		t -= 1f;
		return c / 2f * (-Mathf.Pow(2f, -10f * t) + 2f) + b;
	}
	#endregion

	#region Sine
	public static float SineEaseIn(float t, float b, float c, float d) { return -c * Mathf.Cos(t / d * (Mathf.PI / 2f)) + c + b; }
	public static float SineEaseOut(float t, float b, float c, float d) { return c * Mathf.Sin(t / d * (Mathf.PI / 2f)) + b; }
	public static float SineEaseInOut(float t, float b, float c, float d) { return -c / 2f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b; }
	#endregion

	#region Back
	private const float cBack = 1.70158f;
	/// <summary>
	/// At t = d the bracket is (cBack + 1) - cBack = 1, so the end lands on b + c; cBack sets how
	/// far the value first swings below b.
	/// </summary>
	public static float BackEaseIn(float t, float b, float c, float d) { t /= d; return c * t * t * ((cBack + 1f) * t - cBack) + b; }
	public static float BackEaseOut(float t, float b, float c, float d) { t = t / d - 1f; return c * (t * t * ((cBack + 1f) * t + cBack) + 1f) + b; }
	public static float BackEaseInOut(float t, float b, float c, float d)
	{
		float s = cBack * 1.525f;
		t /= d / 2f;
		if (t < 1f) return c / 2f * (t * t * ((s + 1f) * t - s)) + b;
		t -= 2f;
		return c / 2f * (t * t * ((s + 1f) * t + s) + 2f) + b;
	}
	#endregion

	#region Elastic
	public static float ElasticEaseIn(float t, float b, float c, float d)
	{
		if (t == 0f) return b;
		t /= d;
		if (t == 1f) return b + c;
		float p = d * 0.3f;
		float s = p / 4f;
		t -= 1f;
		// p is the period, 0.3 of d, and s = p / 4; at the end, t - 1 = 0 gives sin(-s * 2π / p) =
		// sin(-π / 2) = -1, so the formula also reaches b + c.
		return -(c * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t * d - s) * (2f * Mathf.PI) / p)) + b;
	}

	public static float ElasticEaseOut(float t, float b, float c, float d)
	{
		if (t == 0f) return b;
		t /= d;
		if (t == 1f) return b + c;
		float p = d * 0.3f;
		float s = p / 4f;
		return c * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * d - s) * (2f * Mathf.PI) / p) + c + b;
	}

	public static float ElasticEaseInOut(float t, float b, float c, float d)
	{
		if (t == 0f) return b;
		t /= d / 2f;
		// After halving, t runs 0 to 2, so the end check is t == 2, not d.
		if (t == 2f) return b + c;
		float p = d * (0.3f * 1.5f);
		float s = p / 4f;
		t -= 1f;
		if (t < 0f) return -0.5f * (c * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t * d - s) * (2f * Mathf.PI) / p)) + b;
		return c * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * d - s) * (2f * Mathf.PI) / p) * 0.5f + c + b;
	}
	#endregion

	#region Bounce
	public static float BounceEaseOut(float t, float b, float c, float d)
	{
		t /= d;
		// Four parabolic arcs with 7.5625 = 2.75², so the first arc reaches c exactly at t = 1 /
		// 2.75. At t = d the last branch shifts t to 0.125 / 2.75, and 7.5625 times that squared
		// is 0.015625, plus 0.984375 gives b + c.
		if (t < 1f / 2.75f) return c * (7.5625f * t * t) + b;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return c * (7.5625f * t * t + 0.75f) + b; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return c * (7.5625f * t * t + 0.9375f) + b; }
		t -= 2.625f / 2.75f;
		return c * (7.5625f * t * t + 0.984375f) + b;
	}

	/// <summary>
	/// Mirrors the Out curve in time and value: at t = 0 it uses Out at d, which is c, giving b.
	/// </summary>
	public static float BounceEaseIn(float t, float b, float c, float d) { return c - BounceEaseOut(d - t, 0f, c, d) + b; }

	public static float BounceEaseInOut(float t, float b, float c, float d)
	{
		// The first half runs the In curve at double speed scaled to c / 2; the second half runs
		// Out from b + c / 2.
		if (t < d / 2f) return BounceEaseIn(t * 2f, 0f, c, d) * 0.5f + b;
		return BounceEaseOut(t * 2f - d, 0f, c, d) * 0.5f + c * 0.5f + b;
	}
	#endregion
}
