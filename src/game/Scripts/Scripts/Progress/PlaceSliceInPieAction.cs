/*
 * Moves a completed slice into the progress wheel. Start runs three tweens on the slice at the
 * same time: one moves the rotation object, one spins the pivot to an angle chosen by theme, and
 * one centres the pivot. The move's callback LockIn starts a second move whose callback EndLock
 * unlocks a pie achievement, plays the insert effect, sound and animator exit, and reparents the
 * slice into the wheel. End is called 1.5 s after that.
 */
using UnityEngine;

public class PlaceSliceInPieAction : BaseAction
{
    /// <summary>
    /// The slice object that is moved; LockIn and EndLock reuse it after Start.
    /// </summary>
    public SliceControl Slice;

    public LifeFocusType Theme;

    /// <summary>
    /// The wheel whose ProgressWheel transform becomes the slice's new parent in EndLock.
    /// </summary>
    public ProgressWheelControl mWheel;

    public PlaceSliceInPieAction(SliceControl slice, LifeFocusType theme, ProgressWheelControl wheel)
    {
        mWheel = wheel;
        Slice = slice;
        Theme = theme;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        // LockIn is passed as this sequence's callback, so the second move only begins once this
        // move has finished. The spin and centre sequences below pass 0.5f where this one passes
        // 0.
        var move = Tween.CreateSequence("Scale", Slice.RotationControl.gameObject, LockIn, 0);
        move.AddClip(Tween.LocalMoveTo(new Vector3(-6f, 0, -3.5f), 1.0f, EaseType.EaseOutQuad)).Play();

        var spin = Tween.CreateSequence("Scale", Slice.Pivot.gameObject, null, 0.5f);
        // The tilt is 15 on x, and z is the theme angle; for example, Wellness gives (15, 0, 300).
        spin.AddClip(Tween.RotateTo(new Vector3(15,0,GetAngleForSliceType()), 1.5f, EaseType.EaseInOutQuad)).Play();

        // Pivot center
        var center = Tween.CreateSequence("Center", Slice.Pivot.gameObject, null, 0.5f);
        center.AddClip(Tween.LocalMoveTo(Vector3.zero, 0.5f, EaseType.EaseInOutQuad)).Play();

        return true;
    }

    /// <summary>
    /// The second move brings the rotation object to its final local offset. Its callback EndLock
    /// runs the rest of the placement.
    /// </summary>
    public void LockIn()
    {
        var move = Tween.CreateSequence("Scale", Slice.RotationControl.gameObject, EndLock, 0);
        move.AddClip(Tween.LocalMoveTo(new Vector3(-2.35f, 0, -0.8f), 1.0f, EaseType.EaseInOutQuad)).Play();
    }

    /// <summary>
    /// Runs after both moves. Achievements are checked before the slice effects start.
    /// </summary>
    public void EndLock()
    {
        // Check to see if a new achievement is unlocked
        if (Game.Instance.Progress.CurrentPie.Completed.Count == 5)
        {
            // Only pie levels 0 through 19 match a case, mapping to PIE_1 through PIE_20; for
            // example, PieLevel 0 unlocks ACHIEVEMENT_ID_PIE_1. Any other level unlocks nothing.
            switch (Game.Instance.Progress.CurrentPie.PieLevel + 1)
            {
                case 1:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_1");
                    break;
                case 2:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_2");
                    break;
                case 3:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_3");
                    break;
                case 4:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_4");
                    break;
                case 5:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_5");
                    break;
                case 6:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_6");
                    break;
                case 7:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_7");
                    break;
                case 8:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_8");
                    break;
                case 9:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_9");
                    break;
                case 10:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_10");
                    break;
                case 11:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_11");
                    break;
                case 12:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_12");
                    break;
                case 13:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_13");
                    break;
                case 14:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_14");
                    break;
                case 15:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_15");
                    break;
                case 16:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_16");
                    break;
                case 17:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_17");
                    break;
                case 18:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_18");
                    break;
                case 19:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_19");
                    break;
                case 20:
                    GameCenterManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PIE_20");
                    break;
            }
        }
            
            Slice.PlaceEffect.SetActive(true);
        AudioManager.Instance.PlayCue("Audio/Cues/PieCollectInsert");
        Slice.PlaceAnimator.SetBool("Exit",true);

        // Parent slice inside pie
        Slice.transform.SetParent(mWheel.ProgressWheel.transform);
        // End is called 1.5 s after the insert effects begin, which gives them time to play.
        Wait.For(1.5f,End);
    }

    /// <summary>
    /// The six themes sit 60 degrees apart around the pie; for example, Nature is 60 and Love is
    /// 180. None or any other value falls through to 0, the same angle as Spirituality.
    /// </summary>
    private float GetAngleForSliceType()
    {
        switch (Theme)
        {
            case LifeFocusType.Love:
                return 180;
            case LifeFocusType.Creativity:
                return 120;
            case LifeFocusType.Wellness:
                return 300;
            case LifeFocusType.Nature:
                return 60;
            case LifeFocusType.Knowledge:
                return 240;
            case LifeFocusType.Spirituality:
                return 0;
        }

        return 0;
    }
}
