/*
 * Moves this object's RectTransform by anchoredPosition with each value the generic property
 * animation produces; start and end both begin at zero, so callers set them.
 */
using UnityEngine;

public class AnimateAnchoredPosition : AnimateProperty<Vector2>
{
    public AnimateAnchoredPosition()
    {
        start = Vector2.zero;
        end = Vector2.zero;
    }

    protected override void HandleValue(Vector2 newValue)
    {
        var rect = transform.GetComponent<RectTransform>();
        rect.anchoredPosition = newValue;
    }

    protected override Vector2 InterpolateValue(Vector2 start, Vector2 end, float t)
    {
        return Interpolate(start, end, t);
    }
}
