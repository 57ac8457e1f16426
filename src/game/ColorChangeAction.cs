/*
 * Turns the game tile at a grid index into a target color, at once or after a delay, by spawning a
 * color change effect whose finish callback sets the type, tells the grid, redraws the sprite and
 * keeps an obstacle's trap. With no tile, a virus obstacle, or no effect, it ends unchanged.
 */
#pragma warning disable 04

using System;
using UnityEngine;

public class ColorChangeAction : BaseAction
{
	int Index = -1;
	GameTileType TargetType;
	float Delay;
	
	public ColorChangeAction(int i, GameTileType toType, Action end = null, float delay = 0)
	{
		EndCallback = end;
		Index = i;
		TargetType = toType;
		Delay = delay;
	}
	
	public override bool Start()
	{				
		// Delays of 0.01 seconds or less run the change at once.
		if(Delay > .01f)
		{
			Wait.For(Delay, () => {
				ChangeColor();
			});
		}
		else
		{
			ChangeColor();
		}
		return true;
	}
	
	public override bool CanStart()
	{
		return true;
	}
	
	void ChangeColor()
	{
		var tile = Globals.Grid.GetGameTileAt(Index);

		if(tile == null)
		{
			End();
			return;
		}
		
		ObstacleTile obstacle = Globals.Grid.GetObstacleTileAt(Index);

		if(obstacle != null && obstacle.Type == BoardTileType.Virus)
		{
			End();
			return;
		}

		GameObject preEffect = ResourceManager.Create("ColorChangeEffect");

		if(preEffect == null)
		{
			End();
			return;
		}

		ColorChangeEffect postEffect = preEffect.GetComponent<ColorChangeEffect>();

		if(postEffect == null)
		{
			End();
			return;
		}
		postEffect.Initialize(Globals.Grid.GetPositionOf(tile.Index), delegate{
			tile.Type = TargetType;
			Globals.Grid.Change(tile.Index);
			
			tile.SetSprite();

			if(obstacle != null && obstacle.Trap)
			{
				tile.Trapped = true;
			}
			End();
		});
	}
}
