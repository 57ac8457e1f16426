/*
 * Fades this object's CanvasGroup from 0 to 1 by default, writing each value the generic property
 * animation interpolates to the group's alpha.
 */
using UnityEngine;

public class AnimateAlpha : AnimateProperty<float>
{
    public AnimateAlpha()
    {
        start = 0f;
        end = 1f;
    }

    protected override void HandleValue(float newValue)
    {
        var canvasGroup = transform.GetComponent<CanvasGroup>();
        canvasGroup.alpha = newValue;
    }

    protected override float InterpolateValue(float start, float end, float t)
    {
        return Interpolate(start, end, t);
    }
}
