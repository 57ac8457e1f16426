/*
 * Thorns obstacle that grows over a cell, consuming whatever game tile is there, and can later be
 * broken by damage. Initialize builds and orients the thorns animation, then GrowThorns destroys
 * the tile underneath and shows that tile's image until the animation's break event. While
 * growing, Invulnerable blocks instant damage; queued boost or adjacent damage instead adds a
 * replace tile action. BreakThorns spawns effects, reports the objective when the level has one,
 * and destroys the obstacle.
 */
using UnityEngine;
using System;
using static Globals;

public class ThornsObstacle : ObstacleTile
{
    private GameTile mTrapped;
    public bool Invulnerable = false;
    private SpineAnim mThorns;
    public SpriteRenderer TrappedTileImg;

    #region Common
    public override void Initialize(GameTileData data)
    {
        mType = data.Board;
        mActive = true;
        Intrusive = true;
        DeepIntrusive = false;
        Trap = false;
        SetUpSpine();
        GrowThorns();
    }

    public void GrowThorns()
    {
        // This is set before the early return, so instant damage is refused until growing
        // finishes; with no tile in the cell, it is cleared at once.
        Invulnerable = true;
        mTrapped = Globals.Grid.GetGameTileAt(Index);
        mThorns.PlayAnimation("appear");
        if (mTrapped == null)
        {
            FinishGrowing();
            return;
        }

        // An item swallowed by the thorns is subtracted from the level's item count.
        if(mTrapped.Type == GameTileType.Item)
        {
            Game.Instance.CurrentLevel.ItemCount--;
        }

        // The type is captured before destruction so the break callback can load the matching tile
        // break effect.
        GameTileType tileType = mTrapped.Type;
        Board.DestroyTileObject(mTrapped, Index, true);
        Game.Instance.MovesManager.EvaluatePossibleMatches();
        TrappedTileImg.sprite = ResourceManager.GetSprite(mTrapped.Type.ToString() + "_Normal");
        // Sorting order follows the row: 500 plus ten per row plus 3, so on row 2 the image draws
        // at 523, just below the thorns at 524.
        TrappedTileImg.sortingOrder = 500 + Globals.Grid.GetRowOfIndex(Index) * 10 + 3;


        AudioManager.Instance.PlayCue("Audio/Cues/ThornGrow");

        // Invulnerability ends only when the animation fires its break event; the trapped tile
        // image is then hidden, and break particles are parented to the obstacle at the same
        // sorting order.
        mThorns.ActionOnEvent("break", new Action(() =>
        {
            FinishGrowing();
            TrappedTileImg.gameObject.SetActive(false);
            GameObject fx_go = Resources.Load("Game/FX/FX_tileBreak" + tileType.ToString()) as GameObject;
            var fx_tileBreak = (GameObject)Instantiate(fx_go, gameObject.transform.position, Quaternion.identity);
            fx_tileBreak.transform.SetParent(gameObject.transform, true);
            var pSRenderers = fx_tileBreak.GetComponentsInChildren<ParticleSystemRenderer>();
            for (int i = 0; i < pSRenderers.Length; ++i)
            {
                pSRenderers[i].sortingOrder = 500 + Globals.Grid.GetRowOfIndex(Index) * 10 + 3;
            }
        }));
    }

    private void FinishGrowing()
    {
        Invulnerable = false;
    }

    public override void SetDepth()
    {
        // Highlighting lifts the thorns by 260; row 3 gives 534, or 794 while highlighted.
        mThorns.SetDepth(500 + ((Globals.Grid.GetRowOfIndex(Index))) * 10 + 4 + (mHighlight ? 260 : 0));
    }

    public override void Terminate()
    {
    }

    private void SetUpSpine()
    {
        mThorns = SpineAnimManager.Instance.GetSpineAnim("Thorns_Spine", gameObject.transform);
        mThorns.GameObj.transform.position = gameObject.transform.position;
        mThorns.SetDepth(500 + ((Globals.Grid.GetRowOfIndex(Index))) * 10 + 4 + (mHighlight ? 560 : 0));
        // The rotation depends on an adjacent index returned by the level's thorn lookup; a
        // negative result is handled as no neighbor.
        int dir = Globals.Level.FindThornsIndexFromList(Globals.Grid.GetIndicesAdjacent(Index));
        Direction d = Globals.Grid.GetDifferenceBetween(Index, dir);
        float angle = 0;
        if (dir < 0)
        {
            // With no neighbor, the rotation is a random 0, 90, 180 or 270 degrees, since integer
            // Range excludes 4.
            angle = UnityEngine.Random.Range(0, 4) * 90f;
        }
        else if (d.y == 0)
        {
            // Same-row neighbors rotate by -90 or 90 depending on the sign of d.x; other neighbors
            // get 180 when d.x is positive and stay at 0 otherwise.
            if (d.x > 0)
            {
                angle = -90;
            }
            else
            {
                angle = 90;
            }
        }
        else if (d.x > 0)
        {
            angle = 180;
        }
        mThorns.GameObj.transform.Rotate(new Vector3(0, 0, angle));
    }
    #endregion

    #region Damage
    public override void BoostDamage(ActionSet set, int amount = 1)
    {
        HandleDamage(set);
    }

    public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {
        HandleDamage(set);
    }
    #endregion

    #region Data
    public override string GetSettingsData()
    {
        return string.Empty;
    }
    #endregion

    #region Action Handling
    private void HandleDamage(ActionSet set)
    {
        // Queued damage does not check Invulnerable and hands removal to a replace tile action of
        // type RemoveVirus.
        set.AddAction(new ReplaceTileAction(Index, ReplaceTileAction.Type.RemoveVirus, null));
    }
    #endregion

    #region InstantDamage
    public override void InstantNearDamage(int amount, GameTileType color)
    {
        HandleInstantDamage();
    }

    public override void InstantBoostDamage(int amount = 1)
    {
        HandleInstantDamage();
    }

    private void HandleInstantDamage()
    {
        if (Invulnerable == true)
        {
            Logger.Log("Thorns can't instantly break while invulnerable!", 2);
            return;
        }
        BreakThorns();
    }
    #endregion

    public void BreakThorns()
    {
        Debug.LogWarning("Handling Achievement");
        GameCenterManager.Instance.IncrementAndReportProgress("YOUR_VINES_ACHIEVEMENT_ID");
        GameObject fx_go = Resources.Load("Game/FX/FX_thornsBreak") as GameObject;
        var fx_thornSpineBreak = (GameObject)Instantiate(fx_go, gameObject.transform.position, Quaternion.identity);
        fx_thornSpineBreak.transform.SetParent(SceneManager.Instance.GameParent.transform, true);

        if (Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.ClearThorns))
        {
            GameObject objective = ResourceManager.Create("FX_thornsCollectObjective", gameObject.transform.position);
            ObjectiveCollectionHandler oHandler = objective.GetComponent<ObjectiveCollectionHandler>();
            oHandler.Activate(ObjectiveType.ClearThorns);
        }

        Game.Instance.CurrentLevel.Board.DestroyObstacle(this);
        Globals.Level.VirusDamaged();
        AudioManager.Instance.PlayCue("Audio/Cues/TileVineBreak");
    }

    public override void SetTrap(GameTile tile)
    {
    }
}
