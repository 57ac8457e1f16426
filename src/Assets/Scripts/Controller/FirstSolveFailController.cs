/*
 * Dialog shown when a solve attempt fails because a letter is missing. It pauses play and offers a
 * way to continue. Enter locks the current level, slides the content up from 1100 units below and
 * listens for the back button, and Exit removes that listener. Both the Continue handler and the
 * back button remove the dialog, resume the level and show the solve HUD in its purchased-continue
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstSolveFailController : DialogController
{
    public Text TitleText;

    public GameObject Darken;

    public GameObject Content;

    public GameObject Panel;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        MoveBy(Content, new Vector3(0.0f, -1100.0f, 0.0f));

        Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        Panel.GetComponent<Image>().material = ColorUtils.TutorialMaterial();
        
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public void SetData(LetterType letter)
    {
        // Removes the TextTranslator component before the title text is written directly.
        Destroy(TitleText.GetComponent<TextTranslator>());
        // The title is the localised "no_letter" text in upper case, followed by the letter's enum
        // name in upper case and in quotes.
        TitleText.text = CSVManager.Get("GameText", "no_letter").ToUpper() + " '" + letter.ToString().ToUpper() + "'";
    }

    public override void Enter()
    {
        base.Enter();
        Game.Instance.CurrentLevel.Lock();

        SlideUp(Content, 1100, 0.75f, Entered, 0.2f, EaseType.EaseOutQuint);
        Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.0f, EaseType.EaseOutSine);

        Signal.AddListener(SigType.BackButton, HandleBackButton);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        // Slides out by the screen height, not by the 1100 units used when sliding in.
        SlideDown(Content, Screen.height, 0.5f, null, 0.0f, EaseType.EaseInQuart);
        Fade(Darken, 0.75f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);

        Signal.RemoveListener(SigType.BackButton, HandleBackButton);
    }

    public void HandleContinue()
    {
        DialogManager.Instance.Remove("FirstSolveFailDialog");

        Game.Instance.CurrentLevel.Resume(true);
        SolveHudController solveHud = (SolveHudController)DialogManager.Instance.Show("SolveHUD");
        solveHud.PurchasedContinue();
    }

    private void HandleBackButton()
    {
        HandleContinue();
    }
}
