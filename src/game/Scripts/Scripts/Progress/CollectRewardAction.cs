/*
 * Shows the reward-collection dialog for a finished slice, anchored at the present's current world
 * position, and passes End as the dialog's callback so that the dialog decides when this action
 * finishes.
 */
using System;

public class CollectRewardAction : BaseAction
{
    public ProgressPoint Marker;
    public RewardData Reward;

    public CollectRewardAction(ProgressPoint markerData, RewardData reward)
    {
        Marker = markerData;
        Reward = reward;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        string seqItem = "open_" + GameUtils.GetSliceColorName(Marker.Theme).ToLower();

        CollectRewardController collect = (CollectRewardController)DialogManager.Instance.Show("CollectRewardDialog");
        UnityEngine.Vector3 prizePos = Game.Instance.CurrentMapManager.ProgressSequence.Present.GameObj.transform.position;
        // Reading the position here needs the present to have been created by the progress
        // sequence first.
        collect.SetData(Reward, prizePos, End);
        return true;
    }
}
