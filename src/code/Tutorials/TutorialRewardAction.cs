/*
 * Grants an item reward as a tutorial step and shows it in a reward alert. Arguments are split on
 * semicolons and must number exactly six. Start shows the dialog with all six parts. It then gives
 * the item named by the first part, in the amount from the second, tagged with the chain's name
 * and GUID. End removes the dialog, and once removal completes it unregisters the action and hides
 * the tutorial canvas.
 */
using UnityEngine;

public class TutorialRewardAction : BaseAction
{
    public string[] indexStrings;

    private TutorialLink tutorialLink;

    public TutorialRewardAction(TutorialLink link, string args)
    {
        tutorialLink = link;
        indexStrings = args.Split(';');

        Initialize();
    }

    public override void Initialize()
    {

    }

    public override void ActiveUpdate()
    {
        
    }

    public override bool Start()
    {
        // Returning false here skips base.Start, the registration and the reward.
        if(indexStrings.Length != 6)
        {
            Logger.Log("Warning: Your tutorial Reward Action does not have sufficient arguments!", 3, LogTag.Default);
            return false;
        }
        base.Start();

        Game.Instance.Tutorials.RegisterAction(TutorialManager.TutorialActionType.Reward, this);
        Game.Instance.Tutorials.UISwitch(true);

        RewardAlertController c = (RewardAlertController)DialogManager.Instance.Show("RewardAlertDialog", null);
        c.SetUp(indexStrings, true);

        RCRID rid = Utils.ParseEnum<RCRID>(indexStrings[0], true);
        int count = Utils.StringToInt(indexStrings[1], 0);
        Inventory.GiveBonusReward(rid, count, ItemSource.Tutorial, tutorialLink.MyChain.Name + "_ " + tutorialLink.MyChain.GUID);

        return true;
    }

    public override void End()
    {
        base.End();

        DialogManager.Instance.Remove("RewardAlertDialog", delegate
        {
            Game.Instance.Tutorials.UnregisterAction(TutorialManager.TutorialActionType.Reward);
            Game.Instance.Tutorials.UISwitch(false);
        });
    }

    public override bool CanStart()
    {
        return true;
    }
}
