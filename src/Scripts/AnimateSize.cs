/*
 * Tweens a RectTransform's sizeDelta using only the x and y of a Vector3 value; by default it
 * grows from zero to 100 by 100.
 */
using UnityEngine;

public class AnimateSize : AnimateProperty<Vector3>
{
    public AnimateSize()
    {
        start = new Vector3(0, 0, 1);
        end = new Vector3(100, 100, 1);
    }

    protected override void HandleValue(Vector3 newValue)
    {
        var rect = transform.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(newValue.x, newValue.y);
    }

    protected override Vector3 InterpolateValue(Vector3 start, Vector3 end, float t)
    {
        return Interpolate(start, end, t);
    }
}
