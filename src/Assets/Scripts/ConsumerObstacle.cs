/*
 * Models a growing obstacle that registers with the current level and advances through animated
 * growth stages. Each AddGrowth call queues a pending drop that a later ConsumeTiles call retires.
 * A reward action group plays only when growth equals the target and the last queued drop has
 * landed. Each reward lowers the flower count by one and clears Processing in its completion
 * callback before cascading the board.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConsumerObstacle : ObstacleTile
{
    //UI elements
    public GameObject CounterObject;
    public TextMesh CountText;
    public GameObject ObjectAnim;
    public GameObject FlowerSprite;

    private bool mProcessing;
    /// <summary>
    /// True from the moment a reward starts until the reward group's callback runs.
    /// </summary>
    public bool Processing => mProcessing;

    public bool Available { get; set; }

    //Game attributes
    private int mGrowth;
    public int FlowerCount
    {
        get
        {
            return mFlowerCount;
        }

        // Clearing the collected tally here makes FlowersRemaining equal the newly stored count.
        set
        {
            mFlowerCount = value;
            CountText.text = mFlowerCount.ToString();
            mFlowersCollected = 0;
        }
    }

    public int GrowthLevels
    {
        get
        {
            return mGrowthTarget;
        }

        set
        {
            mGrowthTarget = value;
        }
    }

    private int mGrowthTarget;
    private SpineAnim mAnimation;

    private int mFlowerCount; // Max number of flowers this generator can produce.
    private int mFlowersCollected;
    /// <summary>
    /// Growth increments from AddGrowth that ConsumeTiles has not yet matched.
    /// </summary>
    private int mPendingDrops;

    public int FlowersRemaining
    {
        get
        {
            return mFlowerCount - mFlowersCollected;
        }
    }

    public override void Initialize(GameTileData data)
    {
        mType = BoardTileType.Consumer;
        mActive = true;
        Intrusive = true;
        DeepIntrusive = true;
        Trap = false;
        Available = true;

        // Growth starts at stage 1, with a default target of 4.
        mGrowth = 1;
        mGrowthTarget = 4;
        mFlowersCollected = 0;

        ParseSettignsData(data.ObstacleSettings);
        mAnimation = SpineAnimManager.Instance.GetSpineAnim("WildFlower", ObjectAnim.transform);
        FlowerSprite.SetActive(false);

        SetSprite();
        SetDepth();

        CountText.text = mFlowerCount.ToString();
        Game.Instance.CurrentLevel.RegisterConsumer(this);
    }

    public override void SetDepth()
    {
        mAnimation.GameObj.transform.localPosition = new Vector3(-0.5f, -0.5f, 0);
        mAnimation.GameObj.transform.localScale = Vector3.one * 0.62f;

        // Row 2 without highlight gives 510 + 20 + 1 = 531. A highlight adds 250, giving 781.
        int i = 510 + Globals.Grid.GetRowOfIndex(Index)*10 + 1 + (mHighlight? 250 : 0);
        mAnimation.SetDepth(i);
    }

    public override void SetSprite()
    {
        // Growth 0 shows a static dirt sprite instead of the animation. Other values play "stage"
        // plus the growth, for example "stage3".
        if(mGrowth == 0)
        {
            FlowerSprite.GetComponent<SpriteRenderer>().sprite = ResourceManager.GetSprite("WildFlowerDirt");
            FlowerSprite.SetActive(true);
            ObjectAnim.SetActive(false);
        }
        else
        {
            FlowerSprite.SetActive(false);
            ObjectAnim.SetActive(true);
            mAnimation.PlayAnimation("stage" + mGrowth);
        }
    }

    public void SetGrowth(int i)
    {
        mGrowth = i;
    }

    public void AddGrowth()
    {
        mGrowth++;
        mPendingDrops++;
        // Reaching stage 4, the default target, marks the obstacle unavailable for further growth.
        if(mGrowth >= 4)
        {
            Available = false;
        }
    }

    #region SettingsData
    public void ParseSettignsData(string settings)
    {
        string[] settingSplit = settings.Split(',');

        // The setting must be a single value without commas. Anything containing a comma falls
        // back to one flower.
        if (settingSplit.Length != 1)
        {
            DefaultSettings();
        }
        else
        {
            FlowerCount = Utils.StringToInt(settingSplit[0]);
        }
    }

    public void ParseSettignsData(int settings)
    {
        FlowerCount = settings;
    }

    private void DefaultSettings()
    {
        FlowerCount = 1;
    }
    #endregion

    #region overrides
    public override string GetSettingsData()
    {
        return mFlowerCount.ToString();
    }

    public override int GetSettingsInt()
    {
        return mFlowerCount;
    }

    public void ConsumeTiles(int qty)
    {
        mPendingDrops--;
        // Growth of 5 or more still retires the drop but skips the sprite, sound and reward.
        if (mGrowth >= 5)
        {
            return;
        }
        SetSprite();
        DoSound();
        // From growth 2, two AddGrowth calls reach 4 with two pending drops. The first
        // ConsumeTiles leaves one drop, so no reward. The second reaches zero and collects.
        if(mGrowth == mGrowthTarget && mPendingDrops == 0)
        {
            mProcessing = true;
            CollectReward();
        }
    }

    private void DoSound()
    {
        string s;
        if(mGrowth == mGrowthTarget)
        {
            s = "Audio/Cues/TileWaterCollect2";
        }
        else
        {
            s = "Audio/Cues/TileWaterCollect1";
        }
        AudioManager.Instance.PlayCue(s, 0, true);
    }

    public SpineAnim GetAnim()
    {
        return mAnimation;
    }

    public void CollectReward()
    {
        Logger.Log("Consumer Reward!!!");
        mFlowersCollected++;
        // Decrements the count by one. With 3 flowers, collected becomes 1, FlowersRemaining is 2,
        // and the setter stores 2 and clears collected.
        FlowerCount = FlowersRemaining;

        ActionGroup rewardSet = Game.Instance.TileActions.CreateGroup("ConsumerReward");

        List<int> actions = new List<int>();
        actions = ActionGetters.GetConsumerRewardActions(this, rewardSet);
        // Chain-reaction actions are appended to the list that the consumer reward actions
        // returned.
        ActionGetters.GetChainReactionActions(1, actions);

        rewardSet.SetCallback(() =>
        {
            mProcessing = false;
            CascadeUtil.CascadeTiles(null);
        });

        rewardSet.Play();
    }

    public void Reset()
    {
        // Returns the obstacle to stage 1. Pending drops are left as they are.
        mGrowth = 1;
        
        CountText.text = (mFlowerCount - mFlowersCollected).ToString();
        Available = true;
        SetSprite();
    }
    #endregion
}
