/*
 * Accumulates a tile count toward the gross tile interval from SpawnData and shows progress as a
 * fill bar covered from the right. It also animates its top open or closed through a four-state
 * machine. SetEditorSpawnSettings has to run before Dispense or Reset, because both read Settings
 * directly. Dispense counts tiles and payloads and calls Reset once MaxAtOnce payloads are
 * reached, then recurses on any leftover quantity. Open and Close share one tween field and kill
 * each other's in-flight animation.
 */
using UnityEngine;

public class DispenserObstacle : ObstacleTile
{
    public GameObject ControlObject;
    public GameObject TopContainer;
    public SpriteRenderer IconSprite;
    public SpriteRenderer FloorSprite;

    private SpawnData Settings;
    private Dispenser myDispenser;

    /// <summary>
    /// Tiles counted toward the current interval. Dispense never pushes it past GrossTileInterval.
    /// </summary>
    private int TileCount = 0;
    /// <summary>
    /// Payloads counted since the last full reset, compared against Settings.MaxAtOnce.
    /// </summary>
    private int PayloadCount = 0;

    public SpriteRenderer FillCover;
    public SpriteRenderer FillCoverRight;
    public SpriteRenderer Fill;
    public SpriteRenderer FillBase;
    public SpriteRenderer TopSprite;
    public SpriteRenderer BottomSprite;

    #region countdown
    public StateMachine States;
    public TweenSequence OpenAnimation;
    #endregion

    #region overrides
    public override void Initialize(GameTileData data)
    {
        mType = data.Board;
        mActive = true;
        Intrusive = true;
        DeepIntrusive = true;
        Trap = false;

        ObjectSprite.gameObject.SetActive(false);
        SetSprite();
        SetStates();
    }



    private void SetStates()
    {
        // Starting in Closed lets the first Open call run its animation.
        States = new StateMachine("DispenseStates");
        States.CreateState("Opening");
        States.CreateState("Open");
        States.CreateState("Closing");
        States.CreateState("Closed");
        States.Begin("Closed");
    }

    public override void SetDepth()
    {
        // Row 3 without highlight gives a base of 580, so FillCover is 586 and TopSprite is 581.
        // BottomSprite drops 200 lower, to 380, unless highlighted.
        int i = 550 + Globals.Grid.GetRowOfIndex(Index) * 10 + (mHighlight ? 251 : 0);
        FillCover.sortingOrder = i + 6;
        FillCoverRight.sortingOrder = i + 5;
        Fill.sortingOrder = i + 4;
        FillBase.sortingOrder = i + 3;
        IconSprite.sortingOrder = i + 2;
        TopSprite.sortingOrder = i + 1;
        BottomSprite.sortingOrder = mHighlight ? i : i - 200;
    }

    public override void SetSprite()
    {
        
        // All visual updates are skipped while there is no game or the level is in "MoveResolve".
        if(Game.Instance == null || Game.Instance.CurrentLevel.LevelState == "MoveResolve")
        {
            return;
        }

        if(Settings != null)
        {
            // A dispenser with MaxAtOnce 0 or no payload type shows no fill parts at all.
            if (Settings.MaxAtOnce == 0 || Settings.PayloadType == DispenseType.None)
            {
                if(Fill != null)
                {
                    Fill.gameObject.SetActive(false);
                }

                if(FillCover != null)
                {
                    FillCover.gameObject.SetActive(false);
                }

                if(FillCoverRight != null)
                {
                    FillCoverRight.gameObject.SetActive(false);
                }

                if(FillBase != null)
                {
                    FillBase.gameObject.SetActive(false);
                }
            }
            else
            {
                // With an interval of 0, the fill is shown with both covers hidden.
                if(Settings.GrossTileInterval == 0)
                {
                    if (Fill != null)
                    {
                        Fill.gameObject.SetActive(true);
                    }

                    if (FillCover != null)
                    {
                        FillCover.gameObject.SetActive(false);
                    }

                    if (FillCoverRight)
                    {
                        FillCoverRight.gameObject.SetActive(false);
                    }
                }

                if (TileCount > 0)
                {
                    if (Fill != null)
                    {
                        Fill.gameObject.SetActive(true);
                    }

                    
                    // TileCount 3 with an interval of 4 gives t = 0.75, so FillCover scales to
                    // 0.25 wide. With an interval of 0, the float division yields infinity, which
                    // the clamp turns into 1.
                    float t = (float)TileCount / (float)Settings.GrossTileInterval;
                    t = Mathf.Min(t, 1f);

                    if (FillCover != null)
                    {
                        FillCover.transform.localScale = new Vector3(1 - t, 1, 1);
                    }
                    // The right cover is hidden only once the fill is above 95 percent.
                    if (t > 0.95f)
                    {
                        if (FillCoverRight != null)
                        {
                            FillCoverRight.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if (FillCoverRight != null)
                        {
                            FillCoverRight.gameObject.SetActive(true);
                        }
                    }
                }
                else
                {
                    if (Fill != null)
                    {
                        Fill.gameObject.SetActive(false);
                    }
                }
            }
            
        }
        else
        {
            // Without settings, the fill and icon stay hidden.
            if(Fill != null)
            {
                Fill.gameObject.SetActive(false);
            }
            if(IconSprite != null)
            {
                IconSprite.gameObject.SetActive(false);
            }
        }
    }

   

    public void SetEditorSpawnSettings(SpawnData data)
    {
        Settings = data;
        // StartDispenserFull begins with the interval already met, so the next Dispense goes
        // straight to payload counting.
        TileCount = data.StartDispenserFull ? data.GrossTileInterval : 0;

        if(Settings.MaxAtOnce == 0 || Settings.PayloadType == DispenseType.None)
        {
            IconSprite.gameObject.SetActive(false);
        }
        else
        {
            IconSprite.gameObject.SetActive(true);
            string s = GameUtils.GetIconNameForDispenseType(Settings.PayloadType);
            
            IconSprite.sprite = ResourceManager.GetSprite(s);
        }
        SetSprite();
    }

    public override void Terminate()
    {

    }

    public override void BoostDamage(ActionSet set, int amount = 1)
    {

    }

    public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {

    }

    public override void InstantBoostDamage(int amount = 1)
    {

    }

    public override void InstantNearDamage(int amount, GameTileType color)
    {

    }

    public override int GetSettingsInt()
    {
        return 0;
    }
    #endregion

    #region visual
    public void Open()
    {
        // Repeated Open calls are ignored. Opening during Closing kills that tween so the two do
        // not fight over TopContainer.
        if(States.CurrentState == "Open" || States.CurrentState == "Opening")
        {
            return;
        }

        if(States.CurrentState == "Closing")
        {
            OpenAnimation.ForceKill();
        }

        OpenAnimation = Tween.CreateSequence("DispenserOpen", TopContainer, EndOpen);
        // Raises the top container to 0.15 over 0.2 seconds. EndOpen runs when the sequence
        // finishes.
        OpenAnimation.AddClip(Tween.LocalMoveTo(new Vector3(0f, 0.15f, 0f), 0.2f, EaseType.EaseOutBack));

        States.ForceSetState("Opening");
        OpenAnimation.Play();
    }

    public void EndOpen()
    {
        States.ForceSetState("Open");
        OpenAnimation = null;
    }

    public void Close()
    {
        if(States.CurrentState == "Closed" || States.CurrentState == "Closing")
        {
            return;
        }

        // Closing mid-open kills the open tween before starting the close sequence.
        if(States.CurrentState == "Opening")
        {
            OpenAnimation.ForceKill();
        }

        OpenAnimation = Tween.CreateSequence("DispenserClose", TopContainer, EndClose);
        OpenAnimation.AddClip(Tween.LocalMoveTo(new Vector3(0f, 0f, 0f), 0.25f, EaseType.EaseOutBack));
        States.ForceSetState("Closing");
        OpenAnimation.Play();
    }

    public void EndClose()
    {
        States.ForceSetState("Closed");
        OpenAnimation = null;
    }
    #endregion

    public void AttachDispenser(Dispenser d)
    {
        myDispenser = d;
    }
    
    public void Dispense(int qty)
    {
        // Dispensers with no interval or no payload ignore dispensed tiles.
        if(Settings.GrossTileInterval == 0 || Settings.PayloadType == DispenseType.None)
        {
            return;
        }

        // Interval 5, TileCount 3, MaxAtOnce 2, qty 4: remain is 2, so TileCount becomes 5 and qty
        // becomes 2. Then r is 2, PayloadCount becomes 2, and Reset clears both counts. If qty
        // equals remain, the else branch just fills the interval and no payload is counted yet.
        int remain = Settings.GrossTileInterval - TileCount;
        if (remain < qty) // we dipped over the tile threshold.
        {
            if(remain != 0)
            {
                TileCount += remain;
                qty -= remain;
            }
            int r = Settings.MaxAtOnce - PayloadCount;
            PayloadCount += qty;
            if(r <= qty)
            {
                // Quantity beyond the payload limit is fed back through Dispense after Reset has
                // cleared the counts.
                int rem = qty - r;
                Reset();
                if(rem > 0)
                {
                    Dispense(rem);
                }
            }
        }
        else
        {
            TileCount += qty;
        }

        SetSprite();
    }

    public void Reset()
    {
        // Only a count above the interval carries its excess forward. Otherwise both the tile and
        // payload counts are cleared.
        if(TileCount > Settings.GrossTileInterval)
        {
            TileCount = TileCount - Settings.GrossTileInterval;
        }
        else
        {
            TileCount = 0;
            PayloadCount = 0;
        }
        SetSprite();
    }
}
