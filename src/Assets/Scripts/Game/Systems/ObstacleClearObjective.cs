/*
 * Keeps its own count of obstacles of the chosen kind. The count rises on each AddObstacle signal
 * and falls on each ClearObstacle signal for that kind, with both listeners registered in Start.
 * It is separate from the base Objective target and progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObstacleClearObjective : Objective
{	
	int mRemaining;
    public enum ObstacleType
    {
        Frozen,
        Block,
        Dirty,
    }

	public ObstacleType mObjectiveTarget;
	public Text mDisplay;
	
	public ObstacleClearObjective()
		: base()
	{
	}

	void Start()
	{
		Signal.AddListener<ObstacleClearObjective.ObstacleType>(SigType.ClearObstacle, ClearObstacle, true);
		Signal.AddListener<ObstacleClearObjective.ObstacleType>(SigType.AddObstacle, AddObstacle, true);
	}
	
	void Update()
	{
	}
	
	void AddObstacle(ObstacleClearObjective.ObstacleType type)
	{
		if(mObjectiveTarget == type)
		{
			mRemaining++;
		}
	}
	
	void ClearObstacle(ObstacleClearObjective.ObstacleType type)
	{
		if(mObjectiveTarget == type)
		{
			mRemaining--;
		}
	}
}
