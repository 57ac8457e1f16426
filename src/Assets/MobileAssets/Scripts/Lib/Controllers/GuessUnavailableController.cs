/*
 * Dialog that slides up from below to tell the player to fill the Guess Button, locking the
 * current level while it shows. Initialize moves it 400 units, scaled by UIScale, below its place;
 * Enter slides it up by that amount and Exit slides it back down before Exited resumes play.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;

public class GuessUnavailableController : DialogController
{
    private const int SlideAmount = 400;

    public string Message
    {
        get
        {
            return "Fill the Guess Button by collecting Tiles";
        }
    }

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        gameObject.transform.Translate(new Vector3(0, -SlideAmount, 0) * DialogManager.Instance.UIScale);
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        Game.Instance.CurrentLevel.Lock();
        SlideUp(gameObject, SlideAmount, 0.5f, Entered);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        SlideDown(gameObject, SlideAmount, 0.5f, Exited, 0f, EaseType.EaseInBack);
    }

    public override void Exited()
    {
        base.Exited();
        // Resume is skipped when the level's state is "Stopped", so closing the dialog does not
        // restart a stopped level.
        if (Game.Instance.CurrentLevel.LevelState != "Stopped") { Game.Instance.CurrentLevel.Resume(); }
    }
}
