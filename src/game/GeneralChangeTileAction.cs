/*
 * Replaces a game tile or an obstacle. The constructor records the source tile, whether it is a
 * game tile, and either a new tile color or an obstacle type. Start plays a color change effect
 * whose callback destroys the source and picks the follow-up step by NewTile.
 */
#pragma warning disable 04

using System;
using UnityEngine;

public class GeneralChangeTileAction : BaseAction
{
	public BaseTile OriginalTile;
	public GameTileType NewTile;
	public BoardTileType NewObstacle;
	public bool UseLetter = false;
	public bool ChangeFromGameTile = false;
	public int Index;

	public GeneralChangeTileAction(GameTile originalTile , GameTileType newType, bool letter)
	{
		ChangeFromGameTile = true;
		OriginalTile = originalTile;
		NewTile = newType;
		UseLetter = letter;
	}

	public GeneralChangeTileAction(GameTile originalTile, BoardTileType newType, bool letter)
	{
		ChangeFromGameTile = true;
		OriginalTile = originalTile;
		NewObstacle = newType;
		UseLetter = letter;
	}

	public GeneralChangeTileAction(ObstacleTile originalTile, GameTileType newType, bool letter)
	{
		ChangeFromGameTile = false;
		OriginalTile = originalTile;
		NewTile = newType;
		UseLetter = letter;
	}

	public GeneralChangeTileAction(ObstacleTile originalTile,  BoardTileType newType, bool letter)
	{
		ChangeFromGameTile = false;
		OriginalTile = originalTile;
		NewObstacle = newType;
		UseLetter = letter;
	}

	public override bool Start()
	{
		base.Start();
		if(OriginalTile == null)
		{
			End();
			return true;
		}
		// Index is saved before the callback destroys the source tile, so the effect position and
		// the destroy call both use this value.
		Index = OriginalTile.Index;
		GameObject preEffect = ResourceManager.Create("ColorChangeEffect");

		if(preEffect == null)
		{
			End();
			return true;
		}

		ColorChangeEffect postEffect = preEffect.GetComponent<ColorChangeEffect>();

		if(postEffect == null)
		{
			End();
			return true;
		}

		postEffect.Initialize(Globals.Grid.GetPositionOf(Index), delegate{
			// ChangeFromGameTile, set by whichever constructor overload was used, decides which
			// cast and which destroy call apply.
			if(ChangeFromGameTile)
			{
				Globals.Board.DestroyTileObject((GameTile)OriginalTile, Index, false);
			}
			else
			{
				Globals.Board.DestroyObstacle((ObstacleTile)OriginalTile);
			}
			// Only NewTile decides here: any value other than GameTileType.None takes the game
			// tile path.
			if(NewTile == GameTileType.None)
			{
				ChangeToObstacle();
			}
			else
			{
				ChangeToGameTile();
			}
			End();
		});
		return true;
	}

	void ChangeToGameTile()
	{
	}

	void ChangeToObstacle()
	{
	}

	public override void End()
	{
		base.End();
	}

	public override void ActiveUpdate()
	{
		
	}

	public override bool CanStart()
	{
		return true;
	}
}
