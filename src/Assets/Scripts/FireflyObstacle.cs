/*
 * Models a firefly obstacle whose health cycles 0, 1, 2, 0 on each boost or adjacent hit. Every
 * change plays a matching Spine animation and sound, then asks the level's fly manager to
 * re-evaluate. Board damage queues a CycleFireFlyAction that applies the hit and ends through the
 * passed callback, while instant damage applies the hit directly. After Disarm, hits only run the
 * callback.
 */
using UnityEngine;

public class FireFlyObstacle : ObstacleTile
{
    public GameObject ObjectAnim;

    private SpineAnim mAnimation;

    private bool mArmed;
    #region TileOverrides
    public override void Initialize(GameTileData data)
    {
        mType = data.Board;
        mActive = true;
        Intrusive = true;
        DeepIntrusive = true;
        Trap = false;

        SetUpSpine();
        

        // Health comes from the settings string, and the matching animation and sound play
        // immediately.
        SetHealth(data.ObstacleSettings);
        mArmed = true;
    }



    public override void SetDepth()
    {
        // Row 1 without highlight gives 500 + 10 + 4 = 514. A highlight adds 260.
        mAnimation.SetDepth(500 + Globals.Grid.GetRowOfIndex(Index) * 10 + 4 + (mHighlight ? 260 : 0));
    }

    private void SetHealth(string settings)
    {
        int i = Utils.StringToInt(settings);
        Health = i;
        AnimateToState(Health);
    }
    private void SetHealth(int settings)
    {
        Health = settings;
        AnimateToState(Health);
    }



    public override void Terminate()
    {

    }

    #endregion

    private void SetUpSpine()
    {
        mAnimation = SpineAnimManager.Instance.GetSpineAnim("FireFlyPrefab", ObjectAnim.transform);
        mAnimation.PlayAnimation("stage1", true);
        ObjectSprite.gameObject.SetActive(false);
    }

    private void AnimateToState(int i)
    {
        // Health 0 and 1 play a transition and then loop stage1 or stage2 before evaluating. Any
        // other health loops stage3 at once and evaluates after 0.5 seconds.
        if(Health == 0)
        {

            AudioManager.Instance.PlayCue("Audio/Cues/FireFly_1_Single", 0, null, true);
            mAnimation.PlayAnimation("toStage1", false, () =>
            {
                mAnimation.PlayAnimation("stage1", true);
                Game.Instance.CurrentLevel.FlyManagerEvaluate();
            });

        }else if(Health == 1)
        {

            AudioManager.Instance.PlayCue("Audio/Cues/FireFly_1_Many", 0, null, true);
            mAnimation.PlayAnimation("toStage2", false, () =>
            {
                mAnimation.PlayAnimation("stage2", true);
                Game.Instance.CurrentLevel.FlyManagerEvaluate();
            });
        }
        else
        {
            mAnimation.PlayAnimation("stage3", true);
            AudioManager.Instance.PlayCue("Audio/Cues/FireFly_2_Single", 0, null, true);

            Wait.For(0.5f, () =>
            {
                Game.Instance.CurrentLevel.FlyManagerEvaluate();
            });
        }



    }



    #region Triggers
    public override void BoostDamage(ActionSet set, int amount = 1)
    {
        set.AddAction(new CycleFireFlyAction(this, DamageType.Boost));
    }

    public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {
        set.AddAction(new CycleFireFlyAction(this, DamageType.Adjacent));
    }

    public override void InstantBoostDamage(int amount = 1)
    {
        ApplyDamage(null);
    }

    public override void InstantNearDamage(int amount, GameTileType color)
    {
        ApplyDamage(null);
    }
    #endregion

    #region SettingsData
    public override string GetSettingsData()
    {
        return string.Empty;
    }

    public override int GetSettingsInt()
    {
        return Health;
    }
    #endregion

    public void Disarm()
    {
        mArmed = false;
    }

    public void ApplyDamage(System.Action end)
    {
        // A disarmed fly keeps its health but still runs the callback so the queued action can
        // finish.
        if (!mArmed)
        {
            if(end != null)
            {
                end();
            }
            return;
        }
        
        // Cycles health: 0 to 1, 1 to 2, and 2 back to 0.
        if(Health < 2)
        {
            Health++;
        }
        else
        {
            Health = 0;
        }
        AnimateToState(Health);
        if(end != null)
        {
            end();
        }
    }

    public void Collect()
    {
        
    }
}

#region FIREFLYACTION
/// <summary>
/// Queued board action that applies one firefly hit and passes End, so the action finishes when the
/// hit's callback runs.
/// </summary>
public class CycleFireFlyAction : BaseAction
{
    private FireFlyObstacle Fly;
    private DamageType Type;

    public CycleFireFlyAction(FireFlyObstacle ice, DamageType type)
    {
        Fly = ice;
        Type = type;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();
        Fly.ApplyDamage(End);
        
        return true;
    } 
}
#endregion
