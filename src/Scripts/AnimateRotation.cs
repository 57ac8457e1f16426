/*
 * Tweens a transform's local Euler angles component by component, with start and end both zero
 * until a caller or the Inspector sets them.
 */
using UnityEngine;

public class AnimateRotation : AnimateProperty<Vector3>
{
    public AnimateRotation()
    {
        start = new Vector3(0, 0, 0);
        end = new Vector3(0, 0, 0);
    }
    
    protected override void HandleValue(Vector3 newValue)
    {
        transform.localEulerAngles = newValue;
    }

    protected override Vector3 InterpolateValue(Vector3 start, Vector3 end, float t)
    {
        return Interpolate(start, end, t);
    }
}
