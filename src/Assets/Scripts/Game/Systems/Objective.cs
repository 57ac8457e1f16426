/*
 * Tracks progress toward one level goal as a target count and a running count, and the goal is
 * complete once the running count reaches the target. The data-driven constructor treats a
 * non-positive amount as "clear everything". In that case it counts matching obstacles or tiles on
 * the current grid, uses that count as the target, and sets ClearAll so the manager can raise the
 * target later. Progress changes through Tally, which reports completion after each addition.
 */
using System;
using UnityEngine;

public class Objective
{
	private ObjectiveType mType;
	
	private int mTargetAmount;
	
	private int mCurrentAmount;
	
	private bool mWinCondition;

	public bool ClearAll;
		
	public Objective()
		 
	{
	}
	
	public Objective(bool win, ObjectiveType type, GameTileType collect, int amount)
		 
	{
		mWinCondition = win;
		mType = type;
		mTargetAmount = amount;
	}
	
	public Objective(ObjectiveData data)
	{
		// mType must be assigned first because CalculateObjectiveGoal switches on it; for example
		// Amount 0 with ClearRocks makes the target the number of Block obstacles on the grid.
		mType = data.Type;
		
		if(data.Amount <= 0)
		{
			mTargetAmount = CalculateObjectiveGoal();
			ClearAll = true;
		}
		else
		{
			mTargetAmount = data.Amount;
		}
		mWinCondition = true;
	}
	
	public bool IsComplete
	{
		get
		{
			return mCurrentAmount >= mTargetAmount;
		}
	}
	
	public bool IsWinType
	{
		get
		{
			return mWinCondition;
		}
	}
	
	public int Remaining
	{
		get 
		{
			// Goes negative when progress overshoots; target 10 with current 12 gives -2.
			return(mTargetAmount - mCurrentAmount);
		}
	}
	
	public int Target
	{
		get 
		{
			return(mTargetAmount);
		}
	}
	
	public int Current
	{
		get
		{
			return(mCurrentAmount);
		}
	}
	
	public ObjectiveType Type
	{
		get
		{
			return(mType);
		}
	}

	private int CalculateObjectiveGoal()
	{
		switch(mType)
		{
			case ObjectiveType.BreakVines:
				return(Globals.Grid.CountObstacleType(BoardTileType.Net));
			case ObjectiveType.ClearRocks:
				return(Globals.Grid.CountObstacleType(BoardTileType.Block));
			case ObjectiveType.ClearThorns:
				return(Globals.Grid.CountObstacleType(BoardTileType.Virus));
			case ObjectiveType.CollectBlue:
				return(Globals.Grid.CountTileType(GameTileType.Blue));
			case ObjectiveType.CollectGreen:
				return(Globals.Grid.CountTileType(GameTileType.Green));
			case ObjectiveType.CollectPink:
				return(Globals.Grid.CountTileType(GameTileType.Pink));
			case ObjectiveType.CollectPurple:
				return(Globals.Grid.CountTileType(GameTileType.Purple));
			case ObjectiveType.CollectRed:
				return(Globals.Grid.CountTileType(GameTileType.Red));
			case ObjectiveType.CollectYellow:
				return(Globals.Grid.CountTileType(GameTileType.Yellow));

		}

		// Types outside the switch get target 0, which IsComplete already counts as met while
		// current is 0.
		return(0);
	}
	
	public bool Tally(int amount)
	{
		mCurrentAmount += amount;
		
		
		return(IsComplete);
	}
	
	public void ResetProgress()
	{
		mCurrentAmount = 0;
	}
	
	public void ChangeTargetBy(int i)
	{
		mTargetAmount += i;
	}
	
	public void ChangeTargetTo(int i)
	{
		mTargetAmount = i;
	}
	
	public override string ToString()
	{
		return(mType.ToString()+" X "+mTargetAmount+".  -  Currently At: "+mCurrentAmount);
	}

}
