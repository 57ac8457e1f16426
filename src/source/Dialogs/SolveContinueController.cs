/*
 * Shows the paid "continue solving" offer after a wrong letter in the solve panel, and either buys
 * another attempt or gives up the level. Initialize looks up the continue store item, writes its
 * gem price into CostText and parks the content 900 units below its resting place so Enter can
 * slide it back up. HandleContinueSolve checks the connection, requests the purchase and, in the
 * callback, removes this dialog, shows the SolveHUD again and resumes the level. HandleQuitGame
 * removes this dialog and gives up the level instead.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SolveContinueController : DialogController
{
    public Text TitleText;
    public GameObject Darken;
    public GameObject Content;
    public Text CostText;

    /// <summary>
    /// Store item looked up by FillStoreContent during Initialize; the cost property and the
    /// purchase request both read it.
    /// </summary>
    private StoreItem mItem;

    /// <summary>
    /// Falls back to the global default cost when the item was never found. Otherwise it returns
    /// the quantity of the item's first cost entry, whatever currency that entry uses.
    /// </summary>
    public string SolveContinueCost
    {
        get
        {
            if(mItem == null)
            {
                Logger.Log("Error! Could not find ContinueSolve Pack for SolveContinue Dialog!", LogType.Error, LogTag.Default);
                return Globals.SolveContinueCost.ToString();
            }

            return mItem.Costs[0].Quantity.ToString();
        }
    }

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        FillStoreContent();
        // Offsets the panel down by the same 900 units that Enter slides up and Exit slides down,
        // so the panel rests in place only while the dialog is shown.
        MoveBy(Content, new Vector3(0f, -900, 0));

        return true;
    }

    /// <summary>
    /// Builds the title from the localized "no_letter" text and the letter, both upper-cased; for
    /// the letter q this gives the localized text followed by " 'Q'".
    /// </summary>
    public void SetData(LetterType letter)
    {
        TitleText.text = CSVManager.Get("GameText", "no_letter", CSVManager.Language).ToUpper() 
            + " '" + letter.ToString().ToUpper() + "'";
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        // Make sure to lock the game, and handle quote unlocking all internally
        Game.Instance.CurrentLevel.Lock();

        // Entered runs when the slide finishes, and the backdrop fades to 0.75 alpha over the same
        // second.
        SlideUp(Content, 900, 1.0f, Entered, 0.0f, EaseType.EaseOutQuart);
        Fade(Darken, 0, 0.75f, 1.0f, null, 0.0f, EaseType.EaseOutQuad);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        // Reverses Enter: the panel slides down 900 units and the backdrop fades from 0.75 to 0,
        // with Exited called at the end of the slide.
        SlideDown(Content, 900, 1.0f, Exited);
        Fade(Darken, 0.75f, 0f, 1.0f, null, 0.0f, EaseType.EaseOutQuad);
    }

    public void FillStoreContent()
    {
        mItem = StoreManager.Instance.GetStoreItemByUniqueName("ContinueSolveStandard");

        int cost = -1;

        // Scans every cost entry and keeps the quantity of the last one priced in gems. If no gem
        // entry exists, cost stays at -1 and the branch below shows the global default instead.
        for(int i = 0; i < mItem.Costs.Count; i++)
        {
            if(mItem.Costs[i].ID == RCRID.Gem)
            {
                cost = mItem.Costs[i].Quantity;
            }
        }

        if(cost < 0)
        {
            Logger.Log("Error! No cost associated with the ContinueSolvePack!", LogType.Error, LogTag.Default);
            CostText.text = Globals.SolveContinueCost.ToString();
        }
        else
        {
            CostText.text = cost.ToString();
        }

    }

    public void HandleContinueSolve()
    {
        // The guard dialog below is shown only when the connection test returns false. The
        // delegate that gives up the level is handed to the test, which decides when it runs.
        if(!NetworkTest.ConnectionTest(null, delegate {
            Game.Instance.CurrentLevel.LevelGiveUp(false);
        }))
        {
            GenericDialogController dialog = DialogManager.Instance.Show<GenericDialogController>("GenericDialog", CanvasTarget.Main, null);
            dialog.SetData(CSVManager.Get("GameText", "no_connection_server", CSVManager.Language), null, false);
            return;
        }

        // Send item purchase request
        PurchaseManager.Instance.RequestPurchase(mItem, SpendPath.BuyAnotherSolve, delegate(StoreItem requestItem, PurchaseRequestResult result)
        {
            if(result != PurchaseRequestResult.UnableToFindProduct)
            {
                return;
            }
        
            // Once past the result check, the dialog closes before the SolveHUD is shown again.
            // PurchasedContinue then re-enables guessing and the level resumes.
            DialogManager.Instance.Remove("SolveContinueDialog");

            TelemetryManager.ProcessSpendGemEvent(mItem, 
                SpendPath.BuyAnotherSolve, -1);

            SolveHudController solveHud = (SolveHudController)DialogManager.Instance.Show("SolveHUD");
            solveHud.PurchasedContinue();

            Game.Instance.CurrentLevel.Resume(true, false);        
        });
    }

    public void HandleQuitGame()
    {
        DialogManager.Instance.Remove("SolveContinueDialog");
        Game.Instance.CurrentLevel.LevelGiveUp(false);
    }
}
