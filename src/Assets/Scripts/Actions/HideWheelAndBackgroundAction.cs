/*
 * Moves the wheel to (0, 8, 0) over half a second while the map background terminates. Only the
 * background's termination callback removes the theme selection dialog, destroys the progress
 * sequence's objects and ends the action. Completion therefore depends on the background, not on
 * the tween.
 */
using UnityEngine;


public class HideWheelAndBackgroundAction : BaseAction
{
    public ProgressPoint mData;
    public ProgressWheelControl mWheel;

    public HideWheelAndBackgroundAction(ProgressWheelControl wheel, ProgressPoint data)
    {
        mData = data;
        mWheel = wheel;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        TweenComp comp = Tween.CreateComp("thing");

        TweenSequence moveSeq = comp.AddSequence(mWheel.gameObject);
        moveSeq.AddClip(Tween.MoveTo(new Vector3(0f, 8f, 0), 0.5f, EaseType.EaseInBack, 0f));

        comp.Play();

        Game.Instance.CurrentMapManager.Background.Terminate(() =>
        {
            DialogManager.Instance.Remove("ThemeSelectionDialog");
            Game.Instance.CurrentMapManager.ProgressSequence.DestroyObjects();
            End();
        });

        return true;
    }
}
