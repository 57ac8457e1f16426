/*
 * Plays a cross-shaped burst at a grid cell. Initialize flashes a sprite in over 0.30 seconds, and
 * when the 0.1 second fade-out starts, AnimateComets sends up to four comets from the cell toward
 * the grid edges, whose last index is 8. Each comet that moves raises mActiveComets. Its End
 * method stops the comet's particles, nudges it, shrinks it and lowers the count. The last comet
 * to finish calls End, which destroys the object half a second later, while Update keeps
 * flickering the Waves sprites.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrossCometEffect : MonoBehaviour
{
  public GameObject RightComet;
  public GameObject LeftComet;
  public GameObject UpComet;
  public GameObject DownComet;
  public SpriteRenderer FlashSprite;

  /// <summary>
  /// Time gathered since the last wave flicker.
  /// </summary>
  float mTicker = 0;
  /// <summary>
  /// Number of comets still travelling; End runs when it returns to zero.
  /// </summary>
  int mActiveComets;

  public List<SpriteRenderer> Waves = new List<SpriteRenderer>( );

  // Use this for initialization
  void Start() 
  {
  }
  
  // Update is called once per frame
  void Update()
  {
    mTicker += Time.deltaTime;
    // Waves are re-randomized about every 0.05 seconds instead of every frame, each getting a
    // faint random alpha and a slightly squashed height.
    if ( mTicker > 0.05f )
    {
      for ( int i = 0; i < Waves.Count; i++ )
      {
        Waves[i].color = new Color( 1f, 1f, 1f, Random.Range( 0.15f, 0.5f ) );
        Waves[i].gameObject.transform.localScale = new Vector3( 1f, Random.Range( 0.5f, 0.65f ), 1f );
        mTicker = 0;
      }
    }
  }

  public void Initialize( int index )
  {
    mActiveComets = 0;
    FlashSprite.color = new Color( 0f, 0f, 0f, 0f );
    gameObject.transform.position = Globals.Grid.GetPositionOf( index );

    // coord supplies the cell's column x and row y used to measure how far each comet travels.
    Direction coord = Globals.Grid.GetDirectionAt( index );

    TweenSequence flash = Tween.CreateSequence( "Flash", gameObject, null, 0f );

    flash.AddClip( Tween.OnUpdate( FlashOn, 0.30f, EaseType.EaseOutCubic, 0f ) );
    // The comets launch when the fade-out clip starts, so they appear as the flash peaks.
    flash.AddClip( Tween.OnUpdate( FlashOff, 0.1f, EaseType.EaseOutCubic, 0f ).SetOnStart( ( ) =>
    {
      AnimateComets( coord );
    } ) );

    flash.Play( );
  }

  private void AnimateComets( Direction coord ) 
  {
    RightComet.SetActive( true );
    LeftComet.SetActive( true );
    UpComet.SetActive( true );
    DownComet.SetActive( true );

    // The right comet covers the 8 - x cells to the last column, taking 1/9 second per cell; e.g.
    // x = 3 gives 5 cells, 5 * GridDimensions.x units in about 0.56 seconds. At x = 8 it is hidden
    // and not counted.
    if ( 8 - coord.x > 0 )
    {
      float moveAmount = ( 8 - coord.x ) * Game.Instance.GridDimensions.x;
      TweenSequence redComet = Tween.CreateSequence( "Right", RightComet, EndRight, 0f );
      redComet.AddClip( Tween.MoveTo( new Vector3( moveAmount, 0f, 0f ), 1f * ( ( 8 - coord.x ) / 9f ), 
                      EaseType.Linear, 0f, true ) );
      redComet.Play( );
      mActiveComets++;
    }
    else
    {
      RightComet.SetActive( false );
    }

    // The left comet covers x cells back to column 0, so it is hidden when the cell is already in
    // column 0.
    if ( coord.x > 0 )
    {
      float moveAmount = coord.x * Game.Instance.GridDimensions.x;
      TweenSequence blueComet = Tween.CreateSequence( "Left", LeftComet, EndLeft, 0f );
      blueComet.AddClip( Tween.MoveTo( new Vector3( -moveAmount, 0f, 0f ), 1f * ( ( coord.x ) / 9f ), 
                            EaseType.Linear, 0f, true ) );
      blueComet.Play( );
      mActiveComets++;
    }
    else
    {
      LeftComet.SetActive( false );
    }

    // Moving up coord.y cells reaches row 0 and moving down 8 - coord.y reaches row 8, so row 0 is
    // the top row in world space.
    if ( coord.y > 0 )
    {
      float moveAmount = ( coord.y ) * Game.Instance.GridDimensions.y;
      TweenSequence pinkComet = Tween.CreateSequence( "Up", UpComet, EndUp, 0f );
      pinkComet.AddClip( Tween.MoveTo( new Vector3( 0f, moveAmount, 0f ), 1f * ( ( coord.y ) / 9f ), 
                              EaseType.Linear, 0f, true ) );
      pinkComet.Play( );
      mActiveComets++;
    }
    else
    {
      UpComet.SetActive( false );
    }

    if ( 8 - coord.y > 0 )
    {
      float moveAmount = ( 8 - coord.y ) * Game.Instance.GridDimensions.y;
      TweenSequence greenComet = Tween.CreateSequence( "Down", DownComet, EndDown, 0f );
      greenComet.AddClip( Tween.MoveTo( new Vector3( 0f, -moveAmount, 0f ), 1f * ( ( 8 - coord.y ) / 9f ), 
                              EaseType.Linear, 0f, true ) );
      greenComet.Play( );
      mActiveComets++;
    }
    else
    {
      DownComet.SetActive( false );
    }
  }

  /// <summary>
  /// As val goes from 0 to 1, the flash fades in and grows to 1.5 times unit scale.
  /// </summary>
  private void FlashOn( float val )
  {
    FlashSprite.color = new Color( 1f, 1f, 1f, val );
    FlashSprite.gameObject.transform.localScale = Vector3.one * ( val * 1.5f );
  }

  private void FlashOff( float val )
  {
    FlashSprite.color = new Color( 1f, 1f, 1f, ( 1f - val ) );
  }

  public void EndRight()
  {
    // Setting the emission rate to zero stops new particles while live ones play out. The comet
    // then shoots 1.5 units further in 0.1 seconds and scales to zero over 0.15 seconds, with both
    // moves grouped in one comp. EndLeft, EndUp and EndDown repeat this in their own directions.
    ParticleSystem.EmissionModule em = RightComet.GetComponentInChildren<ParticleSystem>().emission;
    em.rate = new ParticleSystem.MinMaxCurve( 0.00f );

    TweenComp comp = Tween.CreateComp( "endRight" );

    TweenSequence experimenting3 = comp.AddSequence( RightComet, null, 0f );
    experimenting3.AddClip( Tween.MoveTo( RightComet.transform.position + new Vector3( 1.5f, 0f, 0f ), 0.1f, EaseType.Linear, 0.0f, false ) );

    TweenSequence experimenting4 = comp.AddSequence( RightComet, null, 0f );
    experimenting4.AddClip( Tween.ScaleTo( Vector3.zero, 0.15f, EaseType.EaseInQuad ) );

    comp.Play( );
    // Only the last comet to arrive starts the final wait and destroy.
    mActiveComets--;
    if ( mActiveComets == 0 )
    {
      End( );
    }
  }

  public void EndLeft()
  {
    ParticleSystem.EmissionModule em = LeftComet.GetComponentInChildren<ParticleSystem>().emission;
    em.rate = new ParticleSystem.MinMaxCurve( 0.00f );

    TweenComp comp = Tween.CreateComp( "endLeft" );

    TweenSequence experimenting3 = comp.AddSequence( LeftComet, null, 0f );
    experimenting3.AddClip( Tween.MoveTo( LeftComet.transform.position + new Vector3( -1.5f, 0f, 0f ), 0.1f, EaseType.Linear, 0.0f, false ) );

    TweenSequence experimenting4 = comp.AddSequence( LeftComet, null, 0f );
    experimenting4.AddClip( Tween.ScaleTo( Vector3.zero, 0.15f, EaseType.EaseInQuad ) );

    comp.Play( );
    mActiveComets--;
    if ( mActiveComets == 0 )
    {
      End( );
    }
  }
  
  public void EndUp()
  {
    ParticleSystem.EmissionModule em = UpComet.GetComponentInChildren<ParticleSystem>().emission;
    em.rate = new ParticleSystem.MinMaxCurve( 0.00f );

    TweenComp comp = Tween.CreateComp( "endUp" );

    TweenSequence experimenting3 = comp.AddSequence( UpComet, null, 0f );
    experimenting3.AddClip( Tween.MoveTo( UpComet.transform.position + new Vector3( 0f, 1.5f, 0f ), 0.1f, EaseType.Linear, 0.0f, false ) );

    TweenSequence experimenting4 = comp.AddSequence( UpComet, null, 0f );
    experimenting4.AddClip( Tween.ScaleTo( Vector3.zero, 0.15f, EaseType.EaseInQuad ) );

    comp.Play( );
    mActiveComets--;
    if ( mActiveComets == 0 )
    {
      End( );
    }
  }

  public void EndDown()
  {
    ParticleSystem.EmissionModule em = DownComet.GetComponentInChildren<ParticleSystem>().emission;
    em.rate = new ParticleSystem.MinMaxCurve( 0.00f );

    TweenComp comp = Tween.CreateComp( "endDown" );

    TweenSequence experimenting3 = comp.AddSequence( DownComet, null, 0f );
    experimenting3.AddClip( Tween.MoveTo( DownComet.transform.position + new Vector3( 0f, -1.5f, 0f ), 0.1f, EaseType.Linear, 0.0f, false ) );

    TweenSequence experimenting4 = comp.AddSequence( DownComet, null, 0f );
    experimenting4.AddClip( Tween.ScaleTo( Vector3.zero, 0.15f, EaseType.EaseInQuad ) );

    comp.Play( );
    mActiveComets--;
    if ( mActiveComets == 0 )
    {
      End( );
    }
  }

  public void End()
  {
    Wait.For( 0.5f, Terminate );
  }

  public void Terminate()
  {
    Destroy( gameObject );
  }
}
