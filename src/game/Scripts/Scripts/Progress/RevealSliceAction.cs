/*
 * Brings the completed slice on screen: it places the slice just below the visible area, jumps it
 * to camera centre at depth 10 and spins it two turns on x. It also flags the showcase on the
 * progress sequencer and plays the intro sound. End is called 0.25 s after the jump completes.
 */
using UnityEngine;

public class RevealSliceAction : BaseAction
{
    public SliceControl Slice;
    LifeFocusType mTheme;

    public RevealSliceAction(SliceControl slice, LifeFocusType theme)
    {
        mTheme = theme;
        Slice = slice;
    }

    public override bool CanStart()
    {
        return true;
    }

    float rotationRamp = 0;
    float lastRotVal = 0f;
    float fullRotation = 720f;

    public override bool Start()
    {
        Vector3 startCamPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        Vector3 targetPos = new Vector3(startCamPos.x, startCamPos.y, 10f);
        float moveAmount = CameraManager.Instance.OrthographicViewSize;
        // The starting y is the view size plus 2 below camera centre; for example, a view size of
        // 5 gives camera y minus 7, which puts the slice below the visible area.
        Slice.transform.position = new Vector3(targetPos.x, targetPos.y - moveAmount - 2f, 10);
        Slice.Pivot.transform.localEulerAngles = new Vector3(15,0,270);
        // These values replace the ones set in CreateProgressPiece: 90 on x for rotation and a
        // scale of 0.3 instead of 0.1.
        Slice.RotationControl.transform.localEulerAngles = new Vector3(90, 0, 0);
            Slice.RotationControl.transform.localScale = Vector3.one*0.3f;

        var jump = Tween.CreateSequence("Slice Jump", Slice.gameObject, RevealComplete, 0.2f);
        jump.AddClip(Tween.MoveTo(targetPos, 1.0f, EaseType.EaseOutBack, 0f, false)).Play();

        // When the spin finishes, the rotation is snapped back to 90 on x. Two full turns come
        // back to the same angle, so this only removes drift.
        var rotate = Tween.CreateSequence("SliceRotate", Slice.RotationControl.gameObject, () =>
        {
            Slice.RotationControl.transform.localEulerAngles = new Vector3(90, 0, 0);
        }, 0f);

        var clip = Tween.OnUpdate(RampRotation, 2.0f, EaseType.EaseOutQuint, 0f);
        rotate.AddClip(clip);

        rotate.Play();

        Game.Instance.CurrentMapManager.ProgressSequence.mShowcaseRotation = true;
        AudioManager.Instance.PlayCue("Audio/Cues/PieSliceIntro", 0, true);
        return true;
    }

    /// <summary>
    /// Turns the slice by the eased change times 720 on x, for two full turns over the 2 s clip;
    /// for example, val moving from 0 to 0.25 gives 180 degrees.
    /// </summary>
    public void RampRotation(float val)
    {
        float rotationAmount = val - lastRotVal;
        lastRotVal = val;
        float rotateVal = rotationAmount * fullRotation;

        Slice.RotationControl.transform.Rotate(new Vector3( rotateVal, 0 , 0));
    }

    /// <summary>
    /// Called when the jump completes; End may come before the 2 s spin has finished.
    /// </summary>
    public void RevealComplete()
    {
        Wait.For(0.25f, End);
    }
}
