/*
 * Records a finished slice. It creates a new progress marker from the sequence's selected theme
 * and completed marker, writes the pie, slice and theme to the profile, and grants the slice's
 * reward.
 */
using System.Collections.Generic;
using AwesomeTechnologies.AmazonAWS;

public class SaveAndTerminateAction : BaseAction
{
    public ProgressPoint mData;
    public ProgressWheelControl mWheel;

    public SaveAndTerminateAction(ProgressWheelControl wheel, ProgressPoint data)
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
        Game.Instance.CurrentMapManager.CreateNewProgressMarker(mData.Pie, mData.Slice, Game.Instance.CurrentMapManager.ProgressSequence.NewSelectedTheme, Game.Instance.CurrentMapManager.ProgressSequence.NewCompletedMarker);
        // The profile key is "pie:slice" and the value is the theme as an int; for example, pie 2
        // and slice 3 give the key "2:3".
        KeyValuePair<string, int> newComp = new KeyValuePair<string, int>(mData.Pie.ToString() + ":" + mData.Slice.ToString(), (int)mData.Theme);
        Dictionary<string, int> dict = new Dictionary<string, int>();
        dict.Add(newComp.Key, newComp.Value);

        // The write is asynchronous, and inventory is refetched only when it reports success.
        AccountManager.Instance.PutProfileData(ProfileResponse.eInclude.PACKS, dict, (bool success) => {
            if (success){
                AccountManager.Instance.GetInventory();
            }
        });

        RewardData data = Game.Instance.GetRewardForSlice(mData.Pie, mData.Slice);
        // The reward is granted immediately, without waiting for the profile write to return.
        Inventory.GiveBonusReward((int)data.Reward.ID, (int)data.Reward.Quantity, ItemSource.SliceCompletion);
        return true;
    }
}
