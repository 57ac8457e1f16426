/*
 * Plays a bomb burst at a grid cell in two phases. First the inner flash flickers for 0.45
 * seconds. End then starts a 1.25 second fade that finishes in Terminate, grows Ring1 to 20 times
 * scale and stops new particles.
 */
using UnityEngine;

public class DoubleBombEffect : MonoBehaviour 
{
  public ParticleSystem Particles;
  public SpriteRenderer Ring1;
  public SpriteRenderer Ring2;
  public SpriteRenderer InnerFlash;

	// Use this for initialization
	void Start ( ) 
  {

	}
	
	// Update is called once per frame
	void Update ( ) 
  {

	}

  public void Initialize( int index )
  {
    Vector3 center = Globals.Grid.GetPositionOf( index );

    gameObject.transform.position = center;

    TweenSequence flicker = Tween.CreateSequence( "Flicker", gameObject, End, 0.0f );
    flicker.AddClip( Tween.OnUpdate( PlayFlicker, 0.45f, EaseType.EaseInQuad ) );
    flicker.Play( );
  }

  private void PlayFlicker( float val )
  {
    // Alpha is a random value between val - 0.25 and val, clamped at zero, then halved; e.g. val
    // 0.1 gives 0 to 0.1, so 0 to 0.05, making the flash stutter as it brightens.
    float rnd = Random.Range( val - 0.25f, val );
    float value = Mathf.Max( rnd, 0 );
    InnerFlash.color = new Color( 1f, 1f, 1f, ( value * 0.5f ) );
  }

  private void End( )
  {
    TweenSequence flashOff = Tween.CreateSequence( "FlashOff", gameObject, Terminate, 0.0f );
    flashOff.AddClip( Tween.OnUpdate( FlashOff, 1.25f, EaseType.EaseInQuad ) );
    flashOff.Play( );

    TweenSequence seq = Tween.CreateSequence( "ring", Ring1.gameObject, null, 0.0f );
    seq.AddClip( Tween.ScaleTo( Vector3.one * 20f, 0.8f, EaseType.EaseInQuad, 0.35f ) ).Play( );

    ParticleSystem.EmissionModule em = Particles.emission;
    em.rate = new ParticleSystem.MinMaxCurve( 0.00f );
  }

  private void FlashOff( float val )
  {
    // The inner flash changes only while val is under 0.25 and otherwise keeps its last alpha.
    if ( val < 0.25f )
    {
      InnerFlash.color = new Color( 1f, 1f, 1f, val );
    }

    if ( val > 0.8f )
    {
      // The rings fade only over the last fifth: val 0.8 gives 1, 0.9 gives 0.5 and 1 gives 0,
      // with Ring2 at three quarters of that.
      float value = ( 1.0f - val ) * 5f;
      Ring1.color = new Color( 1f, 1f, 1f, value );
      Ring2.color = new Color( 1f, 1f, 1f, ( value * 0.75f ) );
    }
  }

  public void Terminate( )
  {
    Destroy( gameObject );
  }
}
