/*
 * Tweens the wheel to (0, -20, 0) over one second with an ease-in-back curve. The action ends
 * after 0.75 seconds, while the tween is still running.
 */
using UnityEngine;

public class HidePrizeWheelAction : BaseAction
{
    public ProgressWheelControl mWheel;

    public HidePrizeWheelAction(ProgressWheelControl wheel)
    {
        mWheel = wheel;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        TweenSequence hideSequence = Tween.CreateSequence("Scale", mWheel.gameObject);
        hideSequence.AddClip(Tween.MoveTo(new Vector3(0, -20, 0), 1f, EaseType.EaseInBack));
        hideSequence.Play();

        Wait.For(0.75f, End);

        return true;
    }
}
