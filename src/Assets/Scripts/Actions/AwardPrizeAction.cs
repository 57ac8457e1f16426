/*
 * Shows a reward dialog for mPrize and grants the prize once that dialog reports it was collected.
 * Start removes the slice-complete dialog and fills the reward dialog with a seven-entry config.
 * HandlePrizeCollected ignores other dialogs; for the reward dialog it gives the prize to the
 * inventory and ends the action. mPrize must be assigned before Start runs.
 */
using UnityEngine;

public class AwardPrizeAction : BaseAction
{
    public Prize mPrize;

    public AwardPrizeAction()
    {
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();

        DialogManager.Instance.Remove("SliceCompleteDialog");
        RewardAlertController dialog = DialogManager.Instance.Show("RewardAlertDialog") as RewardAlertController;

        string[] config = new string[]
        {
            string.Empty,
            mPrize.Item.Quantity.ToString(),
            GameUtils.RCRIDToImageName(mPrize.Item.ID),
            mPrize.Item.ID.ToString(),
            CSVManager.Get("GameText", "ui_congrats", CSVManager.Language),
            CSVManager.Get("GameText", "keep_playing", CSVManager.Language).ToUpper(),
            string.Empty
        };
        dialog.SetUp(config);

        return true;
    }

    public void HandlePrizeCollected(DialogController dc)
    {
        if (dc.Name == "RewardAlertDialog")
        {
            Inventory.GiveBonusReward(mPrize.Item.ID, mPrize.Item.Quantity, ItemSource.PieCompletion);
            End();
        }
    }

}
