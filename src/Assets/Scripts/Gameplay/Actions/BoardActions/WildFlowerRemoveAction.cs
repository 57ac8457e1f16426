/*
 * Plays the flower's bloom animation, then counts frame time in ActiveUpdate. After 0.6 s it
 * destroys the obstacle when no flowers remain, or resets it otherwise, and ends. A null flower
 * ends the action at Start.
 */
using UnityEngine;

/// <summary>
/// A watered wild flower (consumer) blooms: it resets for the next round or, with no flowers left, goes away.
/// </summary>
public class WildFlowerRemoveAction : BaseAction
{
    ConsumerObstacle mFlower;
    float mTicker;
    bool mBlooming = false;

    public WildFlowerRemoveAction(ConsumerObstacle flower)
    {
        mFlower = flower;
        Tag = "WildFlowerRemove";
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();
        if (mFlower == null)
        {
            End();
            return true;
        }

        if (mFlower.GetAnim() != null)
        {
            mFlower.GetAnim().PlayAnimation("bloom");
        }
        mTicker = 0f;
        // ActiveUpdate ignores updates until this flag is set; the flag is cleared before the
        // outcome, so the outcome runs once.
        mBlooming = true;
        return true;
    }

    public override void ActiveUpdate()
    {
        if (!mBlooming)
        {
            return;
        }
        mTicker += Time.deltaTime;
        if (mTicker < 0.6f)
        {
            return;
        }

        mBlooming = false;
        if (mFlower != null)
        {
            if (mFlower.FlowersRemaining <= 0)
            {
                Globals.Board.DestroyObstacle(mFlower);
            }
            else
            {
                mFlower.Reset();
            }
        }
        End();
    }
}
