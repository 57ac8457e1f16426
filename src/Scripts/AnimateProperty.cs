/*
 * Runs a delayed, eased tween of one value of type T, leaving the blending to InterpolateValue and
 * the applying to HandleValue in each subclass. Play, or OnEnable when playOnEnable is set, resets
 * a counter, and Update adds frame time to it. Once the delay has passed, ApplyValue turns elapsed
 * time into a 0–1 fraction and eases it with the function GetFunction picks from easeType and
 * easeMode. It then hands the blended value to HandleValue. When the counter reaches delay plus
 * time, the optional done callback receives this component.
 */
using System;
using UnityEngine;

public abstract class AnimateProperty<T> : MonoBehaviour
{
    public T start;
    public T end;
    public bool playOnEnable = true;
    public bool initializeToStart = false;
    public float delay = 0;
    public float time = 0.5f;
    public EaseMode easeMode = EaseMode.Out;
    public EaseFunctionType easeType = EaseFunctionType.Exponential;
    
    /// <summary>
    /// Seconds elapsed since Play, counting the delay; the tween is idle once it reaches delay +
    /// time.
    /// </summary>
    private float counter;

    /// <summary>
    /// Set by Play; receives this component when the tween ends, and each Play call replaces it.
    /// </summary>
    Action<MonoBehaviour> doneAction;

    /// <summary>
    /// Subclasses blend start to end by the eased fraction t, then apply the result to their
    /// target.
    /// </summary>
    protected abstract T InterpolateValue(T start, T end, float t);
    protected abstract void HandleValue(T newValue);

    /// <summary>
    /// Unclamped linear blend: a=2, b=6, t=0.25 gives 3; a t outside 0–1 extrapolates past the
    /// ends.
    /// </summary>
    public static float Interpolate(float a, float b, float t)
    {
        return a + ((b - a) * t);
    }
    
    public static Vector3 Interpolate(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    public static Vector2 Interpolate(Vector2 a, Vector2 b, float t)
    {
        return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
    }

    void OnEnable()
    {
        if (playOnEnable)
        {
            Play();
        }
        else
        {
            // Marks the tween as already finished so Update stays idle until Play is called.
            counter = delay + time;
        }
    }

    public void Play(Action<MonoBehaviour> executeWhenDone = null, bool ignoreDelay = false)
    {
        doneAction = executeWhenDone;
        // ignoreDelay starts the counter at the end of the delay, so the first Update already
        // applies a value.
        counter = ignoreDelay ? delay : 0;
        
        if (initializeToStart)
        {
            HandleValue(start);
        }
    }

    /// <summary>
    /// Fallback ease with the same (t, b, c, d) signature as the others: start b plus change c
    /// scaled by t/d.
    /// </summary>
    static private float Linear(float t, float b, float c, float d)
    {
        return (c * (t / d)) + b;
    }
    
    protected EaseFuntion GetFunction()
    {
        // Any easeMode not listed under its type, or any unlisted easeType, yields Linear.
        switch (easeType)
        {
            case EaseFunctionType.Quadratic:
            {
                switch (easeMode)
                {
                    case EaseMode.In:    return Ease.QuadEaseIn;
                    case EaseMode.Out:   return Ease.QuadEaseOut;
                    case EaseMode.InOut: return Ease.QuadEaseInOut;
                    default:             return Linear;
                }
            }
            case EaseFunctionType.Cubic:
            {
                switch (easeMode)
                {
                    case EaseMode.In:    return Ease.CubicEaseIn;
                    case EaseMode.Out:   return Ease.CubicEaseOut;
                    case EaseMode.InOut: return Ease.CubicEaseInOut;
                    default:             return Linear;
                }
            }
            case EaseFunctionType.Quartic:
            {
                switch (easeMode)
                {
                    case EaseMode.In:    return Ease.QuartEaseIn;
                    case EaseMode.Out:   return Ease.QuartEaseOut;
                    case EaseMode.InOut: return Ease.QuartEaseInOut;
                    default:             return Linear;
                }
            }
            case EaseFunctionType.Quintic:
            {
                switch (easeMode)
                {
                    case EaseMode.In:    return Ease.QuintEaseIn;
                    case EaseMode.Out:   return Ease.QuintEaseOut;
                    case EaseMode.InOut: return Ease.QuintEaseInOut;
                    default:             return Linear;
                }
            }
            case EaseFunctionType.Exponential:
            {
                switch (easeMode)
                {
                    case EaseMode.In:    return Ease.ExpoEaseIn;
                    case EaseMode.Out:   return Ease.ExpoEaseOut;
                    case EaseMode.InOut: return Ease.ExpoEaseInOut;
                    default:             return Linear;
                }
            }
            case EaseFunctionType.Circular:
            {
                switch (easeMode)
                {
                    case EaseMode.In:    return Ease.QuadEaseIn;
                    case EaseMode.Out:   return Ease.QuadEaseOut;
                    case EaseMode.InOut: return Ease.QuadEaseInOut;
                    default:             return Linear;
                }
            }
            case EaseFunctionType.Sine:
            {
                switch (easeMode)
                {
                    case EaseMode.In:    return Ease.SineEaseIn;
                    case EaseMode.Out:   return Ease.SineEaseOut;
                    case EaseMode.InOut: return Ease.SineEaseInOut;
                    default:             return Linear;
                }
            }
            case EaseFunctionType.OverAndBack:
            {
                switch (easeMode)
                {
                    case EaseMode.In:    return Ease.BackEaseIn;
                    case EaseMode.Out:   return Ease.BackEaseOut;
                    case EaseMode.InOut: return Ease.BackEaseInOut;
                    default:             return Linear;
                }
            }
            case EaseFunctionType.Elastic:
            {
                switch (easeMode)
                {
                    case EaseMode.In:    return Ease.ElasticEaseIn;
                    case EaseMode.Out:   return Ease.ElasticEaseOut;
                    case EaseMode.InOut: return Ease.ElasticEaseInOut;
                    default:             return Linear;
                }
            }
            case EaseFunctionType.Bouncy:
            {
                switch (easeMode)
                {
                    case EaseMode.In:    return Ease.BounceEaseIn;
                    case EaseMode.Out:   return Ease.BounceEaseOut;
                    case EaseMode.InOut: return Ease.BounceEaseInOut;
                    default:             return Linear;
                }
            }
        }
        return Linear;
    }

    private void ApplyValue()
    {
        // Example: delay 0.2, time 0.5, counter 0.45 gives (0.45-0.2)/0.5 = 0.5; clamping holds
        // the last frame's overshoot at 1.
        var counter = (this.counter - delay) / time;
        counter = Mathf.Clamp01(counter);
                
        // Asks for start 0 and change 1 over duration 1, so the eased output is a fraction for
        // InterpolateValue.
        var t = GetFunction()(counter, 0, 1, 1);
        var value = InterpolateValue(start, end, t);
        HandleValue(value);
    }

    void Update()
    {
        // Advances only while unfinished, so the counter stops just past delay + time and the
        // callback below fires once per Play.
        if (counter < delay + time)
        {
            counter += Time.deltaTime;
            // Nothing is applied during the delay; the value stays as it was unless Play set it to
            // start.
            if (counter >= delay)
            {
                ApplyValue();
            }

            if (doneAction != null && counter >= delay + time)
            {
                doneAction(this);
            }
        }
    }
}
