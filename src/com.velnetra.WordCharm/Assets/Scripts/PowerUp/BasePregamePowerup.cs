/*
 * Base for pregame boosters that each change the board once before play. A subclass's Activate
 * calls base Activate to lock, runs its board effect, then calls Complete. Complete unlocks,
 * returns the manager to idle, spends one unit from inventory outside tutorials, sends EndBooster
 * and last runs the callback given to OnComplete. Both pickers draw from the grid's colored
 * indices with locked tiles filtered out, and keep only tiles with no letter that are not trapped.
 */
using UnityEngine;
using System.Collections.Generic;

public class BasePregamePowerup : BasePowerUp
{
    /// <summary>
    /// Single slot: each OnComplete call replaces the previous callback, and when it is left null
    /// Complete skips it.
    /// </summary>
    protected System.Action mOnComplete;

    protected GameTile mTile;
    protected GameObject mParticleSystem;

    public BasePregamePowerup() : base()
    {
    }

    public void OnComplete(System.Action i_action)
    {
        mOnComplete = i_action;
    }

    public virtual void Activate()
    {
        mLocked = true;
    }

    public override void Complete()
    {
        mLocked = false;

        Game.Instance.ResetMoveTime();
        Game.Instance.PowerUps.EndActive();
        Available = true;

        if (!Game.Instance.Tutorials.IsActive)
            Inventory.Spend(ID, 1);

        Signal.Send<PowerUpType>(SigType.EndBooster, Type);


        if (mOnComplete != null)
            mOnComplete();
    }

    protected void RemoveParticle()
    {
        if(mParticleSystem != null)
            GameObject.Destroy(mParticleSystem);
    }

    protected GameTile GetARandomColorTile()
    {
        // Keeps redrawing until the picked tile passes all three checks; the same index can be
        // drawn more than once.
        List<int> list = Game.Instance.CurrentLevel.Board.Grid.GetAllColoredIndices();
        GameUtils.FilterLockedTiles(list);

        GameTile random = null;
        bool done = false;
        int randomIndex = 0;
        while (!done)
        {
            randomIndex = Random.Range(0, list.Count);
            random = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(list[randomIndex]);

            if (random.IsColorTile &&
            random.Letter == LetterType.None &&
            !random.Trapped)
            {
                done = true;
            }
        }

        return random;
    }

    protected List<GameTile> GetRandomColorTiles(int i_number)
    {
        List<GameTile> tiles = new List<GameTile>();

        List<int> list = Game.Instance.CurrentLevel.Board.Grid.GetAllColoredIndices();
        GameUtils.FilterLockedTiles(list);

        int randomIndex = 0;
        while(tiles.Count < i_number)
        {
            randomIndex = Random.Range(0, list.Count);
            GameTile random = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(list[randomIndex]);
            // Removing the drawn index means no index is tried twice, so a rejected tile is never
            // drawn again.
            list.RemoveAt(randomIndex);
            if(!tiles.Contains(random))
            {
                if ( random.IsColorTile &&
                     random.Letter == LetterType.None &&
                     !random.Trapped)
                {
                    tiles.Add(random);
                }
            }
        }

        return tiles;
    }

    protected virtual void SwapTile()
    {

    }

}
