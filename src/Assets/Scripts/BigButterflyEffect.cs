/*
 * Plays a butterfly animation at a grid cell through a chain of completion callbacks. Initialize
 * places the object, freezes the skeleton animation, builds a randomly rotated flight path and
 * calls Jump. Jump grows the butterfly and calls Flap on completion. Flap bobs it for about
 * mFlapTime and then calls FlyAway, which moves ButterflyControl along the path. When that path
 * finishes, End runs, and Terminate follows half a second later. Initialize must run first,
 * because every later step reads mPath, mFlapTime or mButterflyAnim.
 */
using System.Collections;
using UnityEngine;

public class BigButterflyEffect : MonoBehaviour
{
  public GameObject ButterflyControl;
  public GameObject Butterfly;
  public ParticleSystem Particles;

  private TweenSequence mFlapSeq;

  Vector3[] mPath;
  private float mFlapTime;
  private SkeletonAnimation mButterflyAnim;

	// Use this for initialization
  public void Initialize ( int index, float time ) 
  {
    mFlapTime = time;
    // Stored in a shared static slot so code outside this object can reach this effect.
    ActionGetters.DoublePurgeBigButterflyEffect = this;
    Vector3 center = Globals.Grid.GetPositionOf( index );
    gameObject.transform.position = center;

    Butterfly.transform.localScale = Vector3.one * 0.10f;
    mButterflyAnim = Butterfly.GetComponent< SkeletonAnimation >( );
    // The animation stays frozen until Jump sets it to 0.4 speed, and FlyAway raises it to full
    // speed.
    mButterflyAnim.timeScale = 0f;

    // The integer Range excludes its upper bound, so path is 1, 2 or 3.
    int path = UnityEngine.Random.Range( 1, 4 );
    float rotation = UnityEngine.Random.Range( -60f, 60f );
    mPath = Game.Instance.GetAnimationPath( "FlyPath" + path );

    // Each relative point is rotated about the origin around the z axis, then shifted by the cell
    // center into world space; e.g. (1,0,0) rotated by 60 degrees becomes about (0.5,0.866,0)
    // before the offset.
    for ( int i = 0; i < mPath.Length; i++ )
    {
      mPath[i] = Utils.RotatePointAroundPivot( mPath[i], Vector3.zero, new Vector3( 0f , 0f, rotation ) );
      mPath[i] = center + mPath[i];
    }

    Jump( );
    MusicManager.Instance.InterruptLevelMusic( "ReactionButterflyComboStart", 0.2f );
	}

  public void Jump( )
  {
    TweenSequence seq = Tween.CreateSequence( "jump", Butterfly, Flap, 0f );

    seq.AddClip( Tween.ScaleTo( Vector3.one * 0.16f, 0.30f, EaseType.EaseInBack ) );
    seq.Play( );
    mButterflyAnim.timeScale = 0.40f;
  }

  private void Flap()
  {
    float time = 0.25f;
    // Counts whole 0.25 second bobs that fit in mFlapTime, truncated; e.g. 1.2 seconds gives 4.
    int num = (int)( mFlapTime  / time );
    mFlapSeq = Tween.CreateSequence( "flap", Butterfly, FlyAway, 0f );

    mFlapSeq.AddClip( Tween.MoveTo( new Vector3( 0f, 0.4f, 0f ), time, EaseType.EaseInOutQuad, 0, true )
                              .PingPong( num ) );
    mFlapSeq.Play( );
  }

  private void FlyAway( )
  {
    Particles.Stop( );

    TweenSequence seq = Tween.CreateSequence( "jump", Butterfly, null, 0f );

    seq.AddClip( Tween.ScaleTo( Vector3.one * 0.10f, 0.50f, EaseType.EaseInOutQuad ) );
    seq.Play( );
    mButterflyAnim.timeScale = 1.0f;

    // iTween calls End by name on this object when the path completes, so End is reached even
    // though it is private.
    Hashtable args = iTween.Hash( "path", mPath, 
                                  "orienttopath", true, 
                                  "movetoPath", false,
                                  "islocal", false, 
                                  "time", 1.50f, 
                                  "easetype", iTween.EaseType.linear, 
                                  "oncompletetarget", gameObject, 
                                  "oncomplete", "End" );

    iTween.MoveTo( ButterflyControl, args ); 
  }

  public void Stop( )
  {
    // Needs Flap to have run already, since mFlapSeq is only assigned there.
    mFlapSeq.EndEarly( );
  }

  private void End( )
  {
    Wait.For( 0.5f, Terminate );
  }

  public void Terminate( )
  {
    MusicManager.Instance.ResumeLevelMusic( 0.5f );

    if ( gameObject != null )
    {
      Destroy( gameObject );
    }
  }

	void Start ( ) 
  {
	}

  void Update( )
  {
  }
}
