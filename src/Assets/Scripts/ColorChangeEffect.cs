/*
 * Places a sprite at a position and, after 0.4 seconds, runs the caller's end callback. It then
 * fades the sprite out over 0.25 seconds, unregisters the object from the game's removable list
 * and destroys it.
 */
using UnityEngine;

public class ColorChangeEffect : MonoBehaviour
{
  public SpriteRenderer Sprite;
  System.Action mEndAction;

	// Use this for initialization
  void Start( )
  {
  }

  public void Initialize( Vector3 pos, System.Action end )
  {
    mEndAction = end;
    gameObject.transform.position = pos;

    Wait.For( 0.4f, End );
  }

  public void End( )
  {
    // A destroyed Unity object compares equal to null, so a delayed call that arrives after
    // destruction does nothing.
    if ( this == null )
    {
      return;
    }

    if ( mEndAction != null )
    {
      mEndAction( );
    }

    TweenSequence seq = Tween.CreateSequence( "Fade", gameObject, Terminate, 0.0f );

    seq.AddClip( Tween.OnUpdate( FadeEffect, 0.25f, EaseType.Linear ) );
    seq.Play( );
  }

  public void FadeEffect( float val )
  {
    // Alpha falls from 1 to 0 as the tween value rises from 0 to 1.
    Sprite.color = new Color( 1.0f, 1.0f, 1.0f, ( 1.0f - val ) );
  }

  public void Terminate( )
  {
    if ( this == null )
    {
      return;
    }
    Game.Instance.RemoveRemoveableObject( gameObject );
    Destroy( gameObject );
  }

	// Update is called once per frame
  void Update( )
  {
  }
}
