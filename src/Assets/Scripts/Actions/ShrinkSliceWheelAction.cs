/*
 * Flies the wheel onto the marker in the theme selection dialog while shrinking it to 0.15 and
 * tilting it 10 degrees. It then removes the slice-complete and reward dialogs. The action ends
 * after 0.75 seconds, before the one-second tweens finish.
 */
using System.Collections.Generic;
using UnityEngine;


public class ShrinkSliceWheelAction : BaseAction
{
    public ProgressWheelControl mWheel;

    public ShrinkSliceWheelAction(ProgressWheelControl wheel)
    {
        mWheel = wheel;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {

        Vector3 localPos = mWheel.transform.position;

        ThemeSelectionController dialog = DialogManager.Instance.Show("ThemeSelectionDialog") as ThemeSelectionController;

        Vector3 uiPoint = dialog.WheelMarker.transform.position;
        // The marker is in UI camera space, so its position is converted through viewport
        // coordinates into the Game camera's world space. The wheel keeps its own z, so only x and
        // y change.
        Vector3 vp = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(uiPoint);
        Vector3 scPoint = CameraManager.Instance.GetCamera("Game").ViewportToWorldPoint(vp);

        Vector3 moveTo = new Vector3(scPoint.x, scPoint.y, localPos.z);

        TweenComp comp = Tween.CreateComp("thing");

        TweenSequence moveSeq = comp.AddSequence(mWheel.gameObject);
        moveSeq.AddClip(Tween.MoveTo(moveTo, 1f, EaseType.EaseInOutQuad, 0f, false));

        TweenSequence scaleSeq = comp.AddSequence(mWheel.gameObject);
        scaleSeq.AddClip(Tween.ScaleTo(Vector3.one * 0.15f, 1f, EaseType.EaseInOutQuad, 0f));

        TweenSequence rotSeq = comp.AddSequence(mWheel.gameObject);
        rotSeq.AddClip(Tween.RotateTo(new Vector3(10, 0, 0), 1f, EaseType.EaseInOutQuad, 0f));

        comp.Play();

        DialogManager.Instance.Remove("SliceCompleteDialog");
        DialogManager.Instance.Remove("CollectRewardDialog");

        Wait.For(0.75f, End);

        return true;
    }
}
