/*
 * Plays the theme-coloured opening animation on the progress present, then has the present's
 * RewardControl show the reward, handing it End so that the action completes when that display
 * calls back.
 */
using System;
using UnityEngine;

public class OpenPrizeAction : BaseAction
{
    public ProgressPoint Marker;
    public RewardData Reward;

    public OpenPrizeAction(ProgressPoint markerData, RewardData reward)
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
        // The animation name is "open_" plus the theme's colour name in lower case, so the
        // present's animations must follow that naming.
        string seqItem = "open_" + GameUtils.GetSliceColorName(Marker.Theme).ToLower();

        Game.Instance.CurrentMapManager.ProgressSequence.Present.PlayAnimation(seqItem);

        RewardControl rewardCont = Game.Instance.CurrentMapManager.ProgressSequence.Present.GameObj.GetComponent<RewardControl>();
        rewardCont.ShowReward(Reward, End);

        return true;
    }
}
