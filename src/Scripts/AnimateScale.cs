/*
 * Tweens local scale component by component; by default it grows from flat (0,0,1) to unit scale.
 */
using UnityEngine;

public class AnimateScale : AnimateProperty<Vector3>
{
    public AnimateScale()
    {
        start = new Vector3(0,0,1);
        end = new Vector3(1,1,1);
    }
    
    protected override void HandleValue(Vector3 newValue)
    {
        transform.localScale = newValue;
    }

    protected override Vector3 InterpolateValue(Vector3 start, Vector3 end, float t)
    {
        return Interpolate(start, end, t);
    }
}
