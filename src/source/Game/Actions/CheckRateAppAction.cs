/*
 * Leaves the decision to the rate-app manager, which may show a rating prompt. The action ends
 * only when that manager calls back.
 */
using Teltaro.BelsaDex.PhraseMatch;
using UnityEngine;

public class CheckRateAppAction : BaseAction
{
    public CheckRateAppAction()
        : base()
    {
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Logger.Log("Checking to see if we should show rate the app prompt");
        RateAppManager.Instance.CheckShowRatePrompt(FinishCheckRateAppAction);
        return true;
    }

    public void FinishCheckRateAppAction()
    {
        Logger.Log("Finished CheckRateAppAction");
        // This callback is the only place this action ends.
        End();
    }
}
