/*
 * Brings the progress wheel into view: it activates the main wheel and, at the same time, scales
 * it up, moves it to camera centre at depth 10 and tilts it, while an eased callback spins the
 * main wheel two full turns.
 */
using UnityEngine;

public class RevealPieAction : BaseAction
{
    float rotationRamp = 0;
    float lastRotVal = 0f;
    float fullRotation = 720f;

    public ProgressWheelControl mWheel;

    public RevealPieAction(ProgressWheelControl wheel)
    {
        mWheel = wheel;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        // The wheel was created with zero scale and its main wheel inactive, so it has to be
        // activated before it can be seen.
        mWheel.MainWheel.SetActive(true);

        var scale = Tween.CreateSequence("Scale", mWheel.gameObject, null, 0);
        scale.AddClip(Tween.ScaleTo(Vector3.one * 0.3f, 1.25f, EaseType.EaseOutBack)).Play();

        Vector3 camPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        var wheelMove = Tween.CreateSequence("Scale", mWheel.gameObject, null, 0);
        wheelMove.AddClip(Tween.MoveTo(new Vector3(camPos.x, camPos.y, 10f), 1.25f, EaseType.Linear, 0f, false)).Play();

        mWheel.transform.localEulerAngles = new Vector3(0, 0, 0);

        var tilt = Tween.CreateSequence("Tile", mWheel.gameObject, null, 0);
        tilt.AddClip(Tween.RotateTo(new Vector3(15, 0, 0), 1.0f, EaseType.EaseOutBack)).Play();

        // This sequence passes End as its callback, while Wait.For below also requests End after
        // 0.25 s, long before the 1.5 s spin finishes.
        var rotate = Tween.CreateSequence("SliceRotate", mWheel.gameObject, End, 0f);

        var clip = Tween.OnUpdate(RampRotation, 1.5f, EaseType.EaseOutQuint, 0f);
        rotate.AddClip(clip).SetOnComplete(() =>
        {
            // Since 720 degrees is a whole number of turns, resetting to 0 removes accumulated
            // float drift without a visible jump.
            mWheel.MainWheel.transform.localEulerAngles = new Vector3(0, 0, 0);
        });
        rotate.Play();

        Wait.For(0.25f, End);

        return true;
    }

    /// <summary>
    /// Rotates by the change in the eased value since the last update, so the total over the clip
    /// is 720 degrees. For example, val going from 0.5 to 0.75 rotates 180 degrees. lastRotVal
    /// starts at 0, so this action instance can run only once.
    /// </summary>
    public void RampRotation(float val)
    {
        float rotationAmount = val - lastRotVal;
        lastRotVal = val;
        float rotateVal = rotationAmount * fullRotation;

        mWheel.MainWheel.transform.Rotate(new Vector3(0, 0, rotateVal));
    }
}
