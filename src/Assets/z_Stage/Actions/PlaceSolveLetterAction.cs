/*
 * Picks one random colored tile that passes the board's NullOrLockedFilter and has no boost or
 * letter. It plays a color change effect there and assigns a fill letter when the effect finishes.
 * Interrupt assigns the letter at once, so an interrupted action still leaves the tile unlocked
 * with a letter.
 */
using System;
using UnityEngine;

public class PlaceSolveLetterAction : BaseAction
{
    GameTile mTile;

	public PlaceSolveLetterAction()
	{

	}
	
	public override bool CanStart() 
	{
		return true;
	}
	
	public override bool Start()
	{
		var tileLocs = Globals.Grid.GetAllColoredIndices(false,false);
        tileLocs = Globals.Board.NullOrLockedFilter(tileLocs);
        //filter out boosts and letters

        for (int i = tileLocs.Count - 1; i >= 0; i-- )
        {
            var t = Globals.Grid.GetGameTileAt( tileLocs[i]);

            if (t.Boost != BoostType.EMPTY || t.Letter != LetterType.EMPTY)
            {
                tileLocs.RemoveAt(i);
            }
        }

        // With no candidate tile left, the action still ends, after a 0.3 second wait.
        if (tileLocs.Count <= 0)
        {
            Wait.For(0.3f, End, true);
            return true;
        }
       
		int rIndex = UnityEngine.Random.Range(0,tileLocs.Count);
		mTile = Globals.Grid.GetGameTileAt(tileLocs[rIndex]);

		//step one, play nice particle effect
        mTile.Lock();
        GameObject effectObject = ResourceManager.Create("ColorChangeEffect");
        if (effectObject == null)
        {
            End();
            return true;
        }
        ColorChangeEffect effect = effectObject.GetComponent<ColorChangeEffect>();
        if (effect == null)
        {
            End();
            return true;
        }
        // The callback checks that the tile and level still exist before assigning, but ends the
        // action either way.
        effect.Initialize(Globals.Grid.GetPositionOf(mTile.Index), ()=>
            {
                if (mTile != null && Game.Instance.CurrentLevel != null)
                {
                    Game.Instance.CurrentLevel.LetterManager.AssignLetterToTile(mTile, DistributionListType.Fill);

                    mTile.Unlock();
                }
                End();
            });

		return true;
	}
    public override void Interrupt()
    {
        if (mTile != null && Game.Instance.CurrentLevel != null)
        {
            Game.Instance.CurrentLevel.LetterManager.AssignLetterToTile(mTile, DistributionListType.Fill);
            mTile.Unlock();
            
        }
        End();
    }
}
