/*
 * Offers GameObject and RectTransform shortcuts that add a fresh animation component, copy the
 * timing and easing into it, and start it with a callback that destroys the component when done.
 * Each call adds its own component, so StopAnimations is how running ones are removed at once.
 * When no initial value is given, the tween starts from the target's current value and
 * initializeToStart stays off, so nothing jumps. An optional onComplete runs before the component
 * is destroyed.
 */
using System;
using UnityEngine;

public static class AnimationExtensions
{
    /// <summary>
    /// Removes the first component of each of the six animation types with DestroyImmediate, so it
    /// is gone at once and its done callback never runs; further components of the same type stay.
    /// </summary>
    public static void StopAnimations(this GameObject target)
    {
        var scaleAnimation = target.GetComponent<AnimateScale>();

        if (scaleAnimation != null)
        {
            UnityEngine.Object.DestroyImmediate(scaleAnimation);
        }

        var rotationAnimation = target.GetComponent<AnimateRotation>();
        if (rotationAnimation != null)
        {
            UnityEngine.Object.DestroyImmediate(rotationAnimation);
        }

        var positionAnimation = target.GetComponent<AnimatePosition>();
        if (positionAnimation != null)
        {
            UnityEngine.Object.DestroyImmediate(positionAnimation);
        }

        var uiPosAnimation = target.GetComponent<AnimateAnchoredPosition>();
        if (uiPosAnimation != null)
        {
            UnityEngine.Object.DestroyImmediate(uiPosAnimation);
        }

        var alphaAnimation = target.GetComponent<AnimateAlpha>();
        if (alphaAnimation != null)
        {
            UnityEngine.Object.DestroyImmediate(alphaAnimation);
        }

        var sizeAnimation = target.GetComponent<AnimateSize>();
        if (sizeAnimation != null)
        {
            UnityEngine.Object.DestroyImmediate(sizeAnimation);
        }
    }

    public static void AnimateScaleTo(this GameObject target, Vector3 endValue, float time, EaseMode easeMode,
        EaseFunctionType easeType, Vector3? initialValue = null, float delay = 0,
        Action onComplete = null)
    {
        // A new component per call; an earlier scale tween on the same object keeps running
        // alongside it unless stopped.
        var scaleAnimation = target.AddComponent<AnimateScale>();
        scaleAnimation.start = initialValue.HasValue ? initialValue.Value : target.transform.localScale;
        scaleAnimation.end = endValue;
        // delay and time are seconds, counted with Time.deltaTime in the component's Update.
        scaleAnimation.delay = delay;
        scaleAnimation.time = time;
        scaleAnimation.easeMode = easeMode;
        scaleAnimation.easeType = easeType;
        // With an explicit initial value, Play snaps the scale to it at once; otherwise start
        // already equals the current scale.
        scaleAnimation.initializeToStart = initialValue.HasValue;
        if (onComplete == null)
        {
            // Passing Object.Destroy as the callback makes the component destroy itself once the
            // tween ends.
            scaleAnimation.Play(UnityEngine.Object.Destroy);
        }
        else
        {
            // onComplete runs first, then the component is destroyed.
            scaleAnimation.Play(obj =>
            {
                onComplete();
                UnityEngine.Object.Destroy(obj);
            });
        }
    }

    /// <summary>
    /// Extends RectTransform but adds the component to its GameObject, where AnimateSize looks up
    /// the RectTransform again.
    /// </summary>
    public static void AnimateSizeTo(this RectTransform target, Vector2 endValue, float time, EaseMode easeMode,
        EaseFunctionType easeType, Vector3? initialValue = null, float delay = 0, Action onComplete = null)
    {
        var sizeAnimation = target.gameObject.AddComponent<AnimateSize>();
        // Vector2 values widen to Vector3 with z = 0; AnimateSize only writes x and y back to
        // sizeDelta.
        sizeAnimation.start = initialValue.HasValue ? initialValue.Value : (Vector3)target.sizeDelta;
        sizeAnimation.end = endValue;
        sizeAnimation.delay = delay;
        sizeAnimation.time = time;
        sizeAnimation.easeMode = easeMode;
        sizeAnimation.easeType = easeType;
        sizeAnimation.initializeToStart = initialValue.HasValue;
        if (onComplete == null)
        {
            sizeAnimation.Play(UnityEngine.Object.Destroy);
        }
        else
        {
            sizeAnimation.Play(obj =>
            {
                onComplete();
                UnityEngine.Object.Destroy(obj);
            });
        }
    }

    public static void AnimateRotationTo(this GameObject target, Vector3 endValue, float time, EaseMode easeMode,
        EaseFunctionType easeType, Vector3? initialValue = null, float delay = 0)
    {
        var rotationAnimation = target.AddComponent<AnimateRotation>();
        // Euler angles blend per component with no wrap-around: from 350 to 10 on one axis, the
        // value passes 180 at t = 0.5 rather than turning 20 degrees.
        rotationAnimation.start = initialValue.HasValue ? initialValue.Value : target.transform.localEulerAngles;
        rotationAnimation.end = endValue;
        rotationAnimation.delay = delay;
        rotationAnimation.time = time;
        rotationAnimation.easeMode = easeMode;
        rotationAnimation.easeType = easeType;
        rotationAnimation.initializeToStart = initialValue.HasValue;
        // No onComplete here; the component just destroys itself at the end.
        rotationAnimation.Play(UnityEngine.Object.Destroy);
    }

    /// <summary>
    /// Same as the overload below but without a completion callback.
    /// </summary>
    public static void AnimatePositionTo(this GameObject target, Vector3 endValue, float time, EaseMode easeMode,
        EaseFunctionType easeType, Vector3? initialValue = null, float delay = 0, bool worldPosition = false)
    {
        var positionAnimation = target.AddComponent<AnimatePosition>();
        positionAnimation.worldPosition = worldPosition;
        // The start is read from the same space, world or local, that HandleValue will write to,
        // so the first frame does not jump.
        positionAnimation.start = initialValue.HasValue
            ? initialValue.Value
            : (worldPosition ? target.transform.position : target.transform.localPosition);
        positionAnimation.end = endValue;
        positionAnimation.delay = delay;
        positionAnimation.time = time;
        positionAnimation.easeMode = easeMode;
        positionAnimation.easeType = easeType;
        positionAnimation.initializeToStart = initialValue.HasValue;
        positionAnimation.Play(UnityEngine.Object.Destroy);
    }

    public static void AnimatePositionTo(this GameObject target, Vector3 endValue, float time, EaseMode easeMode,
        EaseFunctionType easeType, Vector3? initialValue = null, float delay = 0, bool worldPosition = false,
        Action onComplete = null)
    {
        var positionAnimation = target.AddComponent<AnimatePosition>();
        positionAnimation.worldPosition = worldPosition;
        positionAnimation.start = initialValue.HasValue
            ? initialValue.Value
            : (worldPosition ? target.transform.position : target.transform.localPosition);
        positionAnimation.end = endValue;
        positionAnimation.delay = delay;
        positionAnimation.time = time;
        positionAnimation.easeMode = easeMode;
        positionAnimation.easeType = easeType;
        positionAnimation.initializeToStart = initialValue.HasValue;
        if (onComplete == null)
        {
            positionAnimation.Play(UnityEngine.Object.Destroy);
        }
        else
        {
            positionAnimation.Play(obj =>
            {
                onComplete();
                UnityEngine.Object.Destroy(obj);
            });
        }
    }

    public static void AnimateUIPositionTo(this GameObject target, Vector2 endValue, float time, EaseMode easeMode,
        EaseFunctionType easeType, Vector2? initialValue = null, float delay = 0, Action onComplete = null)
    {
        var positionAnimation = target.AddComponent<AnimateAnchoredPosition>();
        // Needs a RectTransform on target when initialValue is null, since its anchoredPosition is
        // read as the start.
        var rect = target.GetComponent<RectTransform>();
        positionAnimation.start = initialValue.HasValue ? initialValue.Value : rect.anchoredPosition;
        positionAnimation.end = endValue;
        positionAnimation.delay = delay;
        positionAnimation.time = time;
        positionAnimation.easeMode = easeMode;
        positionAnimation.easeType = easeType;
        // As in the other helpers, Play snaps to initialValue only when one was given.
        positionAnimation.initializeToStart = initialValue.HasValue;
        if (onComplete == null)
        {
            positionAnimation.Play(UnityEngine.Object.Destroy);
        }
        else
        {
            positionAnimation.Play(obj =>
            {
                onComplete();
                UnityEngine.Object.Destroy(obj);
            });
        }
    }

    public static void AnimateAlphaTo(this GameObject target, float endValue, float time, EaseMode easeMode,
        EaseFunctionType easeType, float? initialValue = null, float delay = 0, Action onComplete = null)
    {
        var alphaAnimation = target.AddComponent<AnimateAlpha>();
        // Reads the current alpha from a CanvasGroup, which must exist on target when initialValue
        // is null.
        var canvasGroup = target.GetComponent<CanvasGroup>();
        alphaAnimation.start = initialValue.HasValue ? initialValue.Value : canvasGroup.alpha;
        alphaAnimation.end = endValue;
        alphaAnimation.delay = delay;
        alphaAnimation.time = time;
        alphaAnimation.easeMode = easeMode;
        alphaAnimation.easeType = easeType;
        alphaAnimation.initializeToStart = initialValue.HasValue;
        alphaAnimation.Play(UnityEngine.Object.Destroy);
        // Chooses the done callback: plain self-destruction, or onComplete first and then
        // destruction.
        if (onComplete == null)
        {
            alphaAnimation.Play(UnityEngine.Object.Destroy);
        }
        else
        {
            alphaAnimation.Play(obj =>
            {
                onComplete();
                UnityEngine.Object.Destroy(obj);
            });
        }
    }

    public static void FadeOut(this GameObject target, float time = 0.33f, EaseMode easeMode = EaseMode.Out,
        EaseFunctionType easeType = EaseFunctionType.Quadratic, float delay = 0)
    {
        // Fades to fully transparent from the current CanvasGroup alpha, with no completion
        // callback.
        target.AnimateAlphaTo(0, time, easeMode, easeType, null, delay);
    }

    public static void FadeIn(this GameObject target, float time = 0.33f, EaseMode easeMode = EaseMode.In,
        EaseFunctionType easeType = EaseFunctionType.Quadratic, float delay = 0)
    {
        // Fades to fully opaque from the current alpha; the default ease mode is In, where FadeOut
        // defaults to Out.
        target.AnimateAlphaTo(1, time, easeMode, easeType, null, delay);
    }
}
