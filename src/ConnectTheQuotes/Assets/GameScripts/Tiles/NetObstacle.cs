/*
 * Net obstacle that traps the game tile in its cell and has one health until broken. Queued boost
 * or direct damage adds a net removal action, and instant boost or direct damage breaks it at
 * once; adjacent damage is ignored because the near-damage hooks keep the empty base. BreakVines
 * zeroes health, frees the trapped tile, reports objectives, and destroys the obstacle after the
 * disappear animation, then invokes the optional end callback.
 */
using UnityEngine;
using System;
using static Globals;

public class NetObstacle : ObstacleTile
{
    public GameTile Trapped;
    public SpineAnim VinesAnim;

    #region Common
    public override void Initialize(GameTileData data)
    {
        mType = data.Board;

        mActive = true;
        Intrusive = false;
        DeepIntrusive = false;
        Trap = true;
        Health = 1;
        // The tile in the cell is marked trapped before the animation is created; an empty cell
        // leaves Trapped null.
        SetTrap(Globals.Grid.GetGameTileAt(Index));
        SetSpine();
    }

    public override void Terminate()
    {
    }

    private void SetSpine()
    {
        VinesAnim = SpineAnimManager.Instance.GetSpineAnim("Vines_Spine", gameObject.transform);
        VinesAnim.GameObj.transform.position = gameObject.transform.position;
        // Sorting order is 500 plus ten per row plus 4, so row 2 gives 524, or 784 when
        // highlighted.
        VinesAnim.SetDepth(500 + (Globals.Grid.GetRowOfIndex(Index)) * 10 + 4 + (mHighlight ? 260 : 0));
        VinesAnim.PlayAnimation("appear");
    }
    #endregion

    #region Depth
    public override void SetDepth()
    {
        VinesAnim.SetDepth(500 + ((Globals.Grid.GetRowOfIndex(Index))) * 10 + 4 + (mHighlight ? 260 : 0));
    }
    #endregion

    #region Damage
    public override void BoostDamage(ActionSet set, int amount = 1)
    {
        HandleDamage(set);
    }

    public override void DirectDamage(ActionSet set, int amount = 1)
    {
        HandleDamage(set);
    }

    public override void InstantBoostDamage(int amount = 1)
    {
        HandleInstantDamage();
    }

    public override void InstantDirectDamage(int amount = 1)
    {
        HandleInstantDamage();
    }
    #endregion

    #region Data
    public override string GetSettingsData()
    {
        return string.Empty;
    }
    #endregion

    #region InstantHandlers
    private void HandleInstantDamage()
    {
        if (Health > 0)
        {
            BreakVines(null);
        }
    }
    #endregion

    #region Handlers
    private void HandleDamage(ActionSet set)
    {

        // A broken net queues nothing more; NetRemovalAction checks health again when it starts.
        if (Health <= 0)
        {
            return;
        }
        set.AddAction(new NetRemovalAction(this));
    }

    public void BreakVines(Action end)
    {
        if (Trapped != null)
        {
            Trapped.Trapped = false;
        }
        // Health is zeroed immediately rather than when the animation ends, so later damage is
        // ignored while the vines disappear.
        Health = 0;
        Debug.LogWarning("Handling Achievement");
        GameCenterManager.Instance.IncrementAndReportProgress("YOUR_VINES_ACHIEVEMENT_ID");

        if (Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.BreakVines))
        {
            GameObject objective = ResourceManager.Create("FX_vineCollectObjective", gameObject.transform.position);
            ObjectiveCollectionHandler oHandler = objective.GetComponent<ObjectiveCollectionHandler>();
            oHandler.Activate(ObjectiveType.BreakVines);
        }

        // The spine is handed back to SpineAnimManager and the obstacle is destroyed only when the
        // disappear clip completes; end runs last.
        VinesAnim.PlayAnimation("disappear", false, new Action(() =>
        {
            SpineAnimManager.Instance.ReturnSpineAnim(VinesAnim);
            Game.Instance.CurrentLevel.Board.DestroyObstacle(this);
            if (end != null)
            {
                end();
            }
        }));
        AudioManager.Instance.PlayCue("Audio/Cues/TileVineBreak");
    }

    public override void SetTrap(GameTile tile)
    {
        Trapped = tile;
        if (Trapped != null)
        {
            Trapped.Trapped = true;
        }
    }
    #endregion
}
