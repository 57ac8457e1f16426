/// <summary>
/// A cactus game tile that takes no letter and does nothing on Settle. When it drops more than one
/// cell while armed, it breaks or, on an edge fall, quick-sinks through the board. Otherwise it
/// plays a landing sound and animation. Its look is driven by a Spine animation that is fetched
/// once and reused, frozen and shrunk while trapped.
/// </summary>
public class CactusTile : GameTile
{
    public CactusTile() : base() { }

    public ColorContract CurrentContract;

    bool Evaluated = false;

    public GameTileType Color;

    public override void Initialize(GameTileData data)
    {
        // Evaluated is reset before the base setup, and Color is forced to None after it, so any
        // colour the base set is overwritten.
        Evaluated = false;
        base.Initialize(data);
        Color = GameTileType.None;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void SetSprite()
    {
        // The Spine animation is fetched only when none is held, so a reused tile keeps its
        // existing one.
        if (mSpineAnim == null)
        {
            mSpineAnim = SpineAnimManager.Instance.GetSpineAnim("CactusPrefab");
        }

        InitializeSpine();

        mSpineAnim.PlayAnimation("dropLight", false, () =>
        {
            mSpineAnim.PlayAnimation("idle");
        });
    }

    protected override void SetTrap()
    {
        // A trapped cactus is frozen at speed 0, raised 0.05 and scaled to 85 percent; UnTrap
        // restores the animation.
        mSpineAnim.SetSpeed(0f);
        mSpineAnim.GameObj.transform.localPosition = new UnityEngine.Vector3(0f, 0.05f, 0f);
        mSpineAnim.GameObj.transform.localScale = UnityEngine.Vector3.one * 0.85f;
    }

    protected override void UnTrap()
    {
        RestoreSpineAnimation();
    }

    public override void DropHit(int fallDist, TileCascadeAction action)
    {
        Logger.Log("Cactus Fell " + fallDist + " indices.", 1, LogTag.Cascade);

        // For example, a fall of 2 while armed breaks the cactus unless the grid reports an edge
        // fall. A fall of 1, or any fall while unarmed, only plays the landing.
        if (fallDist > 1 && mArmed)
        {
            if (Globals.Grid.IsEdgeFall(Index))
            {
                StopCurrentCascade();
                Game.Instance.CurrentLevel.Board.QuickSinkCactus(this);
            }
            else
            {
                // The cascade action is cancelled before the break so it does not keep moving a
                // tile that is about to be destroyed.
                action.Cancel();
                Game.Instance.CurrentLevel.Board.BreakCactus(this);
            }
        }
        else
        {
            AudioManager.Instance.PlayCue("Audio/Cues/Cactus_fall", 0, (UnityEngine.GameObject)null, true);

            if (mSpineAnim != null)
            {
                mSpineAnim.PlayAnimation("dropLight", false, () =>
                {
                    mSpineAnim.PlayAnimation("idle");
                });
            }
        }

        // Arming happens after the check, so the call that finds mArmed false can never break the
        // cactus.
        mArmed = true;
    }

    public override void SetLetter(LetterType t, bool letterTile = false)
    {
        return;
    }

    public override void Settle(TileCascadeAction action)
    {
        return;
    }

    public override void SpineSwap(Direction dir, bool returnSwap)
    {
        // The return leg of a swap plays no animation.
        if (returnSwap)
        {
            return;
        }

        string dirStr = string.Empty;

        // A zero x component means a vertical swap. For horizontal swaps, direction (1,0) plays
        // swapLeft and (-1,0) plays swapRight.
        if (dir.x == 0)
        {
            if (dir.y > 0)
            {
                dirStr = "Up";
            }
            else
            {
                dirStr = "Down";
            }
        }
        else
        {
            if (dir.x > 0)
            {
                dirStr = "Left";
            }
            else
            {
                dirStr = "Right";
            }
        }

        string animName = $"swap{dirStr}";

        mSpineAnim.PlayAnimation(animName, false, () =>
        {
            mSpineAnim.PlayAnimation("idle");
        });
    }
}
