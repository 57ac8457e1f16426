/*
 * Turns the wheel's main wheel to 25 degrees on y, then tells the slice-complete dialog to spin
 * and rotates the wheel through an eased -585 degrees. After that, it snaps the wheel to 160 and
 * eases it to 180 before calling End.
 */
using UnityEngine;

public class RevealPrizeWheelAction : BaseAction
{
    ProgressWheelControl mWheel;
    SliceControl mSlice;

    float lastRotVal = 0f;
    /// <summary>
    /// -(360 * 1.625) = -585 degrees, that is, one and five-eighths turns in the negative
    /// direction.
    /// </summary>
    float fullRotation = -(360*1.625f);

    public RevealPrizeWheelAction(ProgressWheelControl wheel, SliceControl slice)
    {
        mSlice = slice;
        mWheel = wheel;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();
        var round = Tween.CreateSequence("Scale", mWheel.MainWheel, SpinAround, 0);
        round.AddClip(Tween.RotateTo(new Vector3(0, 25f, 0), 0.5f, EaseType.EaseOutQuad)).Play();

        return true;
    }

    /// <summary>
    /// The slice-complete dialog must be active here, because the cast result is used without a
    /// null check.
    /// </summary>
    public void SpinAround()
    {
        SliceCompleteController prizeDialog = (SliceCompleteController)DialogManager.Instance.GetActiveDialog("SliceCompleteDialog");
        prizeDialog.SpinTheWheel();
        var rotate = Tween.CreateSequence("Spin", mWheel.MainWheel, EndRotation, 0);
        rotate.AddClip(Tween.OnUpdate(SpinUpdate, 1.5f, EaseType.EaseInOutCubic)).Play();
    }

    /// <summary>
    /// Rotates by the eased change since the last call times -585, so the sum over the clip is
    /// -585. For example, a step of 0.1 turns the wheel by -58.5 degrees.
    /// </summary>
    public void SpinUpdate(float val)
    {
        float rotationAmount = val - lastRotVal;
        lastRotVal = val;
        float rotateVal = rotationAmount * fullRotation;
        mWheel.MainWheel.transform.Rotate(new Vector3(0, rotateVal, 0));
    }

    /// <summary>
    /// Snapping to 160 first means the final 0.35 s tween always ends exactly at 180, whatever the
    /// spin left behind.
    /// </summary>
    public void EndRotation()
    {
        mWheel.MainWheel.transform.localEulerAngles = new Vector3(0, 160f, 0);

        var round = Tween.CreateSequence("Scale", mWheel.MainWheel, End, 0);
        round.AddClip(Tween.RotateTo(new Vector3(0, 180, 0), 0.35f, EaseType.EaseInOutQuad)).Play();
    }
}
