/*
 * Shows a moves-bonus banner tinted to the current level's theme. Its content starts shifted up by
 * 600, tweens down on Enter while the flower animation starts after 0.3 seconds, and removes
 * itself one second after it has entered. Exit tweens the content down again and calls Exited when
 * done.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class MovesBonusController : DialogController
{
    public GameObject Flower;
    public GameObject ContentContainer;
    public Image Banner;
    public List<Text> Titles;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        // The theme of the current level sets both the title colors and the banner material.
        LifeFocusType theme = GameUtils.GetThemeForCurrentLevel();
        MoveBy(ContentContainer, new Vector3(0.0f, 600, 0.0f));
        for (int i = 0; i < Titles.Count; i++)
        {
            Titles[i].color = ColorUtils.BonusBannerTextColor(theme);
        }

        Banner.material = ColorUtils.BonusBannerMat(theme);

        return true;
    }
    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        SkeletonAnimation anim = Flower.GetComponentInChildren<SkeletonAnimation>();
        // The animation is frozen until the wait below starts "appear" at half speed.
        anim.timeScale = 0;

        Wait.For(0.3f, () =>
        {
            anim.AnimationName = "appear";
            anim.timeScale = 0.5f;
        });

        // Entered runs when the drop-in finishes, and the content moves toward (0, -600) scaled by
        // UIScale.
        TweenSequence exitSequence = Tween.CreateSequence("enter", ContentContainer, Entered);
        Vector3 end = new Vector3(0.0f, -600, 0.0f) * DialogManager.Instance.UIScale;
        exitSequence.AddClip(Tween.MoveTo(end, 1f, EaseType.EaseOutBack, 0.0f));
        exitSequence.Play();
        AudioManager.Instance.PlayCue("Audio/Cues/GameSolvedStinger");
    }

    public override void Entered()
    {
        // Removing the dialog one second later triggers Exit, so the banner dismisses itself.
        Wait.For(1.0f, () =>
        {
            DialogManager.Instance.Remove("MovesBonusDialog");
        });
        base.Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Vector3 end = new Vector3(0.0f, -600, 0.0f) * DialogManager.Instance.UIScale;
        // Exited is passed as the completion callback of the exit tween.
        TweenSequence exitSequence = Tween.CreateSequence("exit", ContentContainer, Exited, 0.35f);
        exitSequence.AddClip(Tween.MoveTo(end, 0.75f, EaseType.EaseInBack, 0.0f));
        exitSequence.Play();
    }
}
