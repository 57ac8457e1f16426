/*
 * Rotates the break effect 45 degrees and destroys it after 1.4 seconds; if the object is
 * destroyed first, OnDestroy deactivates and removes the pending timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class CactusBreakEffect : MonoBehaviour
{
  private Timer DestructTimer;

	// Use this for initialization
	void Start ( ) 
  {
	}
	
	// Update is called once per frame
  void Update ( ) 
  {
	}

  void OnDestroy( )
  {
    DestructTimer.Active = false;
    Wait.Remove( DestructTimer );
    DestructTimer = null;
  }

  public void Initialize( )
  {
    gameObject.transform.Rotate( new Vector3( 0, 0, 45 ) );
    DestructTimer = Wait.For( 1.4f, SelfDestruct );
  }

  public void SelfDestruct( )
  {
    // A null timer means OnDestroy has already cleared it, so nothing is destroyed twice.
    if ( DestructTimer == null )
    {
      return;
    }

    Destroy( gameObject );
  }
}
