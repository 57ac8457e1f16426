/*
 * Dialog for viewing and setting the A/B group and cohort values held on Game. Initialize fills
 * the two input fields and caches the panel's graphics. Enter and Exit fade those graphics in or
 * out over 0.5 s while selecting or deselecting input. SetAB and ClearAB write the tag and, once
 * the dialog is removed, reload levels and reset the map.
 */
using UnityEngine;
using UnityEngine.UI;

public class ABTestController : DialogController
{
    public Image Darken;
    public Image Panel;
    public InputField ABGroup;
    public InputField ABCohort;

    public Graphic ExitButton;

    /// <summary>
    /// Every Graphic under the panel, including the panel's own Image; both fades skip ExitButton
    /// so it keeps its own alpha.
    /// </summary>
    private Graphic[] mGraphics;

    public override bool Initialize(string name)
    {
        Darken.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        Panel.material = ColorUtils.GenericMaterial();

        base.Initialize(name);

        ABGroup.text = Game.Instance.ABGroup;
        ABCohort.text = Game.Instance.ABCohort;

        // Cached after the fields are filled, so both fades later walk this fixed set.
        mGraphics = Panel.GetComponentsInChildren<Graphic>();

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        Tween.CreateSequence("FadeInAB", base.gameObject, Entered, 0.0f)
            .AddClip(Tween.OnUpdate(FadeIn, 0.5f, EaseType.EaseOutQuart, 0.0f))
            .Play();

        // Paired with InputDeselect in Exit.
        InputManager.Instance.InputSelect();
    }

    // private

    private void FadeOut(float f)
    {
        for (int i = 0; i < mGraphics.Length; ++i)
        {
            if (mGraphics[i] == ExitButton)
                continue;
            Color c = mGraphics[i].color;
            mGraphics[i].color = new Color(c.r, c.g, c.b, 1.0f - f);
        }

        Darken.color = new Color(0.0f, 0.0f, 0.0f, (1.0f - f) * 0.80f);
        Panel.material.SetFloat("_Alpha", 1.0f - f);
    }

    private void FadeIn(float f)
    {
        for (int i = 0; i < mGraphics.Length; ++i)
        {
            if (mGraphics[i] == ExitButton)
                continue;
            Color c = mGraphics[i].color;
            mGraphics[i].color = new Color(c.r, c.g, c.b, f);
        }

        // The backdrop peaks at 0.8 alpha: at f 0.5 it is 0.4, while the panel graphics sit at
        // 0.5.
        Darken.color = new Color(0.0f, 0.0f, 0.0f, f * 0.80f);
        Panel.material.SetFloat("_Alpha", f);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Tween.CreateSequence("FadeOutAB", base.gameObject, Exited, 0.0f)
            .AddClip(Tween.OnUpdate(FadeOut, 0.5f, EaseType.EaseOutQuart, 0.0f))
            .Play();

        InputManager.Instance.InputDeselect();
    }

    public void HandleExit()
    {
        DialogManager.Instance.Remove("ABTestDialog");
    }

    public void SetAB()
    {
        // Both fields must be non-empty, otherwise nothing happens and the dialog stays open;
        // group A and cohort 3 give the tag A-3.
        if (string.IsNullOrEmpty(ABGroup.text) == false && string.IsNullOrEmpty(ABCohort.text) == false)
        {
            Game.Instance.ABTag = ABGroup.text + "-" + ABCohort.text;
            // The reload and map reset run in the removal callback, after the dialog has gone.
            DialogManager.Instance.Remove("ABTestDialog", () =>
            {
                Game.Instance.Progress.ReloadLevels();
                Game.Instance.ResetMap();
            });
        }
    }

    public void ClearAB()
    {
        // Always succeeds, with no field check, and then follows the same reload path as SetAB.
        Game.Instance.ABTag = string.Empty;
        DialogManager.Instance.Remove("ABTestDialog", () =>
        {
            Game.Instance.Progress.ReloadLevels();
            Game.Instance.ResetMap();
        });
    }
}
