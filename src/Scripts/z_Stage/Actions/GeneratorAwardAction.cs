/*
 * Turns each target tile into the award type, or refreshes it with its own type when the award
 * type is None. It does this by playing a group of change-tile actions and ends when that group
 * finishes.
 */
using System;
using System.Collections.Generic;

public class GeneratorAwardAction : BaseAction
{
    public List<int> Targets = null;
	public GameTileType AwardType;
	public GeneratorObstacle Generator = null;
	public bool UseLetter = false;
	public GeneratorAwardAction( GeneratorObstacle egg , List< int > targets, GameTileType type , bool letter)
	{
		Targets = targets;
		Generator = egg;
		this.AwardType = type;
		this.UseLetter = letter;
	}
	
	public override bool Start()
	{
		base.Start();
		
		ActionGroup transformAction =  Game.Instance.TileActions.CreateGroup("GeneratorTileChanges");
		// All change actions go into a single set of one group. End is handed to the group as its
		// callback rather than called here.
		ActionSet set = transformAction.AddActionSetToBack(string.Empty);

		//check tile types first
		for(int i =0;i<Targets.Count;i++)
        {
			GameTile transformTarget = Globals.Grid.GetGameTileAt(Targets[i]);

			GameTileType newType = AwardType;
			if(AwardType == GameTileType.None)
			{
				newType = transformTarget.Type;
			}
			GeneralChangeTileAction transformAwardAction = new GeneralChangeTileAction(transformTarget,newType,UseLetter);
			set.AddAction(transformAwardAction);
        }

		transformAction.SetCallback(End);
		transformAction.Play();
		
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
}
