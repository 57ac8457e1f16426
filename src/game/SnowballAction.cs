/*
 * Advances a snowball tile by its swap count. One swap plays the first growth animation and ends;
 * more swaps play the second and then CollectSnowman, which either sends a collect effect to a
 * snowball objective or melts the tile, destroying it in both cases.
 */
using System;
using UnityEngine;

public class SnowballAction : BaseAction {

	GameTile Snowball;
	GameObject CollectObject;

	public SnowballAction(GameTile snowball) : base()
	{
		Snowball = snowball;
	}

	public override bool CanStart()
	{
		return true;
	}

	public override bool Start() 
	{
		base.Start();
		// Swaps of 2 or more take the second stage, exactly 1 takes the first, and 0 or less runs
		// neither branch.
		if (Snowball.Swaps > 1)
		{			
			Snowball.SpineAnimObj.PlayAnimation("grow2", false, new Action(CollectSnowman), 1);
			AudioManager.Instance.PlayCue("Audio/Cues/TileSnowmanStage2", 0, true);
		}
		else if (Snowball.Swaps > 0)
		{	 		
			Snowball.SpineAnimObj.PlayAnimation("grow1", false, null, 1);
			AudioManager.Instance.PlayCue("Audio/Cues/TileSnowmanStage1", 0, true);

			End();
		}

		return true;
	}

	public void CollectSnowman()
	{
		Debug.LogWarning("Handling Achievement");
		GameCenterManager.Instance.IncrementAndReportProgress("ACHIEVEMENT_ID_SNOWMANS_SAVED");
		if (Game.Instance.CurrentLevel.Goals.HasObjective (ObjectiveType.Snowball))
		{			
			CollectObject = ResourceManager.Create("FX_SnowmanCollectObjective", Snowball.TileObj.transform.position);
			ObjectiveCollectionHandler postEffect = CollectObject.GetComponent<ObjectiveCollectionHandler>();

			// The objective effect activates after 0.38 seconds, while the tile is destroyed at
			// once and End waits 0.4 seconds.
			Wait.For((float)(0.38), () =>
				{		
					postEffect.Activate(ObjectiveType.Snowball, null);
				});

			Game.Instance.CurrentLevel.Board.DestroyTileObject(Snowball, Snowball.Index, true);

			Wait.For((float)(0.4), End);
		}
		else
		{			
			Snowball.SpineAnimObj.PlayAnimation("melt", false, new Action(DestroySnowman), 1);
		}
		AudioManager.Instance.PlayCue("Audio/Cues/TileSnowmanHopAway", 0, true);
	}

	public void DestroySnowman()
	{
		Game.Instance.CurrentLevel.Board.DestroyTileObject(Snowball, Snowball.Index, true);
		End();
	}


}
