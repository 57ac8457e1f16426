/*
 * A dialog controller that holds one LetterType and a show flag, and derives from that flag a
 * white or grey card color and a Show/Hide label. ToggleLetter sends the opposite of the current
 * flag over Signal and does not change it. The flag changes only through SetUp or Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class UniqueLetterSwitchController : DialogController
{

    private bool mShow;
    private LetterType mLetter;


    public string UniqueLetter
    {
        get
        {
            //Use the CamelCase name of the enum
            return mLetter.ToString();
        }
    }

    public Color CardColor
    {

        get
        {
            return mShow ? Color.white : Color.grey;
        }
    }

    public string StateText
    {
        get
        {
            return mShow ? "Show" : "Hide";
        }
    }

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        return true;

    }

    public void SetUp(LetterType type, bool show, bool available)
    {
        mLetter = type;
        mShow = show;
    }

    public override void Terminate()
    {

        base.Terminate();

    }

    public override void Enter()
    {
        base.Enter();
        // Entered is called straight after the base Enter, so no transition runs between entering
        // and being entered.
        this.Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        this.Exited();
    }

    public void ToggleLetter()
    {
        Logger.Log("Toggle Letter State: " + (mShow ? "Show" : "Hide"));
        Signal.Send(SigType.UniqueLetterToggle, mLetter, !mShow);
    }

    public void Show(bool show)
    {
        this.mShow = show;
    }
}
