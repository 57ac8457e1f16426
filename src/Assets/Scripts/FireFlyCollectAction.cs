/*
 * Collects one firefly obstacle by spawning a collection effect at its position and destroying the
 * obstacle; the effect's handler is given End to call when it finishes.
 */
using System;
using UnityEngine;

public class FireFlyCollectAction : BaseAction 
{
  FireFlyObstacle Fly;
  private DamageType Type;

  public FireFlyCollectAction ( FireFlyObstacle fly )
  {
    Fly = fly;
  }

  public override bool CanStart ( ) 
  {
    return true;
  }   

  public override bool Start( ) 
  {
    base.Start( );

    GameObject go = ResourceManager.Create( "FX_FireFlyCollectObjective", Fly.gameObject.transform.position );
    // If the effect cannot be created, the objective is credited directly and the action ends at
    // once.
    if ( go == null )
    {
      Globals.Board.DestroyObstacle( Fly );
      Game.Instance.CurrentLevel.Goals.ObjectiveCollected( ObjectiveType.FireFly, 1 );
      End( );
      return true;
    }

    ObjectiveCollectionHandler handler = go.GetComponent<ObjectiveCollectionHandler>( );
    handler.Activate( ObjectiveType.FireFly, End );
    
    Globals.Board.DestroyObstacle( Fly );
    return true;
  }
}
