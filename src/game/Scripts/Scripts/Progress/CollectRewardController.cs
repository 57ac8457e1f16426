using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "CollectRewardDialog": shows the prize of a completed slice rising from the present, gives nothing itself
/// (the reward is granted when the slice is saved) and calls back when the player collects it.
/// </summary>
public class CollectRewardController : DialogController
{
    public GameObject Content;
    public Image RewardImage;
    public Text RewardText;
    public Text CountText;

    private RewardData mReward;
    private Vector3 mPrizePos;
    private Action mOnDone;

    public void SetData(RewardData reward, Vector3 prizePos, Action onDone)
    {
        mReward = reward;
        mPrizePos = prizePos;
        mOnDone = onDone;

        if (mReward == null || mReward.Reward == null)
        {
            return;
        }
        RewardImage.sprite = ResourceManager.GetSprite(GameUtils.RCRIDToImageName(mReward.Reward.ID));
        CountText.text = "x" + mReward.Reward.Quantity;
        RewardText.text = string.IsNullOrEmpty(mReward.Message) ? GameUtils.RCRIDReadableName(mReward.Reward.ID) : mReward.Message.Replace('^', '\n');
        Content.transform.position = mPrizePos;
    }

    public override void Enter()
    {
        base.Enter();
        FadeContents(Content, 0f, 1f, 0.4f, Entered);
    }

    public override void Exit(bool terminate = false)
    {
        base.Exit(terminate);
        FadeContents(Content, 1f, 0f, 0.3f, Exited);
    }

    public void Collect()
    {
        DialogManager.Instance.Remove("CollectRewardDialog", mOnDone);
        mOnDone = null;
    }
}
