/*
 * Performs one obstacle effect, chosen by the Type value, on the obstacle at a grid index:
 * removing thorns with a shrink animation, removing a consumer, damaging a generator or resetting
 * one. Each handler ends the action itself, either immediately or once its animation finishes. A
 * missing obstacle just ends the action.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ObstacleAction : BaseAction
{
	public int Index = 0;

	public enum Type
	{
		RemoveThorns,
		RemoveConsumer,
		HitGenerator,		
		ResetGenerator
	}

	public Type Combo;	

	/// <summary>
	/// Keys must match the Type member names exactly, because Start looks up the handler by
	/// Combo.ToString().
	/// </summary>
	public Dictionary< string, Action > Actions = new Dictionary< string, Action >();

	public ObstacleTile CenterTile;	

	public ObstacleAction( int center, Type combo, Action endAction = null)
	{
		Index = center;
		Combo = combo;

		CenterTile = Globals.Grid.GetObstacleTileAt(Index);
		EndCallback = endAction;
		
		SetActions();
	}
	
	public void SetActions()
	{
		// Clearing first lets SetActions run again without Add throwing on duplicate keys.
		Actions.Clear();
		
		Actions.Add("RemoveThorns", RemoveThorns);		
		Actions.Add("RemoveConsumer", RemoveConsumer);		
		Actions.Add("HitGenerator", HitGenerator);		
		Actions.Add("ResetGenerator", ResetGenerator);
	}
	
	public override bool Start()
	{
		base.Start();

		Actions[Combo.ToString()]();
		
		return true;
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

	public void RemoveThorns()
	{
		if(CenterTile == null)
		{
			End();
			return;
		}

		ThornsObstacle thorns = CenterTile as ThornsObstacle;
		BoardTile virus = Globals.Grid.GetBoardTileAt(Index);
	
		Vector3 rot = thorns.ObjectSprite.transform.eulerAngles;
		Vector3 oppositeScale = thorns.ObjectSprite.transform.localScale;

		// Shrinks the thorn sprite to zero over half a second; the sequence callback then destroys
		// the obstacle and ends the action.
		TweenComp tweenComp =  Tween.CreateComp("VirusRemove");
		TweenSequence tween = tweenComp.AddSequence(thorns.ObjectSprite.gameObject
			,()=>
			{
				Globals.Board.DestroyObstacle(CenterTile);
				End();
			}
		,0.0f);

		tween.AddClip(Tween.ScaleTo(Vector3.zero,0.5f,EaseType.EaseInBack,0.0f));

		// After the shrink, the board tile redraws its sprite, and the thorn sprite gets back its
		// original scale and rotation.
		tweenComp.OnComplete=() =>
		{
			virus.SetSprite();
			thorns.ObjectSprite.transform.localScale = oppositeScale;
			thorns.ObjectSprite.transform.eulerAngles = rot;
		};
				
		tweenComp.Play();
	}

	public void RemoveConsumer()
	{
		if(CenterTile == null)
		{
			End();
			return;
		}		
		Globals.Board.DestroyObstacle(CenterTile);
		End();
	}

	public void HitGenerator()
	{
		if(CenterTile == null)
		{
			End();
			return;
		}
		GeneratorObstacle gen = CenterTile as GeneratorObstacle;
		gen.HandleDamage();

		End();
	}
	public void ResetGenerator()
	{
		if(CenterTile == null)
		{
			End();
			return;
		}

		GeneratorObstacle gen = CenterTile as GeneratorObstacle;
		gen.Reset();
		End();
	}
}
