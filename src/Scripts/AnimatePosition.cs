/*
 * Tweens a transform's position through the shared tween loop, writing world or local position as
 * worldPosition says and blending each axis linearly.
 */
using UnityEngine;

public class AnimatePosition : AnimateProperty<Vector3>
{
    public bool worldPosition = false;
    
    protected override void HandleValue(Vector3 newValue)
    {
        if (worldPosition)
        {
            transform.position = newValue;
        }
        else
        {
            transform.localPosition = newValue;
        }
    }

    protected override Vector3 InterpolateValue(Vector3 start, Vector3 end, float t)
    {
        return Interpolate(start, end, t);
    }
}
