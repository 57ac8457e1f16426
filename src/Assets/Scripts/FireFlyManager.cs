/*
 * Tracks a level's firefly tiles by grid index. Initialize records them, treats those with
 * settings 2 as already active and sets the objective to the rest. Evaluate recounts the active
 * flies from obstacle health. Once all are active, ObjectiveMet disarms and collects every fly,
 * and from then on Evaluate returns true without checking.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireFlyManager
{  
  public int ActiveCount { get; set; }

  public int TotalCount { get { return FireFlies.Count; } }

  public List<int> FireFlies = new List<int>();

  private bool mActive = true;

  public void Initialize( LevelData level )
  {
    FireFlies.Clear();
    int count = 0;

    for ( int i = 0; i < level.Grid.Count; i++ )
    {
      GameTileData tile = level.Grid[i];
      if ( tile.Board == BoardTileType.FireFly )
      {
        FireFlies.Add( i );
        if ( tile.ObstacleSettings == 2 )
        {
          count++;
        }
      }
    }

    ActiveCount = count;
    // E.g. 5 fireflies with 2 active at start set the objective amount to 3.
    Game.Instance.CurrentLevel.Goals.ForceSetObjectiveAmount( ObjectiveType.FireFly, ( TotalCount - ActiveCount ) );
    mActive = true;
  }

	public bool Evaluate()
  {
    if ( !mActive )
    {
      return true;
    }

    int count = 0;
    for ( int i = 0; i < FireFlies.Count; i++ )
    {
      ObstacleTile tile = Globals.Grid.GetObstacleTileAt( FireFlies[i] );

      // Health 2 counts as active, matching the settings value of 2 read at start.
      if ( tile.Health == 2 )
      {
        count++;
      }
    }

    ActiveCount = count;

    if ( ActiveCount == TotalCount )
    {
      ObjectiveMet();
      return true;
    }
    
    return false;
  }

  public void ObjectiveMet()
  {
    mActive = false;

    for ( int i = 0; i < FireFlies.Count; i++ )
    {
      FireFlyObstacle fly = (FireFlyObstacle)Globals.Grid.GetObstacleTileAt( FireFlies[i] );
      fly.Disarm();
    }

    Game.Instance.CurrentLevel.Board.CollectFireFlies( FireFlies );
  }
}
