/*
 * Runs two looping tutorial animations about ice, picked by frame number. Frame 0 swipes two tiles
 * in turn, and at each match it removes a piece of ice, restarts the ice effects and shrinks the
 * matched tiles. Frame 1 slides a sunflower right, switches it to a burst and shrinks the tiles
 * around it. Each frame method resets every object first and passes itself to LoopSet, so every
 * pass starts from the same pose.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LSN_Ice : LessonModule
{
    public SkeletonAnimation F0Hand1;
    public GameObject F0HandContainer1;
    public SkeletonAnimation F0Hand2;
    public GameObject F0HandContainer2;

    public RectTransform F0SwipeTile1;
    public RectTransform F0SwipeTile2;
    public List<RectTransform> F0MatchTiles1;
    public List<RectTransform> F0MatchTiles2;
    public List<GameObject> F0IceEffects;
    public List<Image> F0Ice;

    public SkeletonAnimation F1Hand1;
    public GameObject F1HandContainer1;
    public SkeletonAnimation F1Sunflower;
    public RectTransform F1SunflowerContainer;
    public GameObject F1FlowerBurst;
    public List<GameObject> F1Burst1;

    /// <summary>
    /// F0Ice[1] starts each pass with mFrozen2 and is switched to mFrozen1 when the first match
    /// cracks it.
    /// </summary>
    private Sprite mFrozen1;
    private Sprite mFrozen2;

    #region - Overrides
    public override void Initialize()
    {
        base.Initialize();

        // Loaded before ResetAllObjects runs below, because that reset assigns mFrozen2 to an ice
        // image.
        mFrozen1 = ResourceManager.GetSprite( "Frozen_1" );
        mFrozen2 = ResourceManager.GetSprite( "Frozen_2" );

        ResetAllObjects();
    }

    protected override void StartFrame( int frame )
    {
        base.StartFrame( frame );
        switch (frame)
        {
            case 0: StartFrame0(); break;
            case 1: StartFrame1(); break;
            default: Logger.Log("Frame " + frame.ToString() + " has not been implemented in this lesson module.", 3, LogTag.Default); break;
        }
    }

    public override void Terminate()
    {
        base.Terminate();

    }
    #endregion


    /// <summary>
    /// F0Ice and F0IceEffects need at least two entries each, since index 1 is used directly. The
    /// ice starts shown and the effects hidden, ready to be switched on.
    /// </summary>
    private void ResetAllObjects()
    {
        F0HandContainer1.transform.localScale = Vector3.zero;
        F0HandContainer2.transform.localScale = Vector3.zero;

        F0SwipeTile1.anchoredPosition = Vector2.zero;
        F0SwipeTile2.anchoredPosition = Vector2.zero;

        for (int i = 0; i < F0MatchTiles1.Count; i++ )
        {
            F0MatchTiles1[ i ].localScale = Vector2.one;
        }
        for (int i = 0; i < F0MatchTiles2.Count; i++ )
        {
            F0MatchTiles2[ i ].localScale = Vector3.one;
        }
        for (int i = 0; i < F0Ice.Count; i++ )
        {
            F0Ice[ i ].gameObject.SetActive( true );
        }
        for (int i = 0; i < F0IceEffects.Count; i++ )
        {
            F0IceEffects[ i ].gameObject.SetActive( false );
        }

        F0Ice[ 1 ].sprite = mFrozen2;

        F1HandContainer1.transform.localScale = Vector3.zero;
        // The previous pass leaves the sunflower moved right and playing burst, so it is put back
        // at its start spot, full size and idle.
        F1SunflowerContainer.localScale = Vector3.one;
        F1Sunflower.Reset();
        F1Sunflower.AnimationName = "idle";
        F1SunflowerContainer.anchoredPosition = Vector2.zero;
        F1FlowerBurst.SetActive(false);
        for (int i = 0; i < F1Burst1.Count; i++ )
        {
            F1Burst1[ i ].transform.localScale = Vector3.one;
        }
    }

    void StartFrame0()
    {
        ResetAllObjects();

        RedTween.Set set = RedTween.CreateSet( "Frame0Loop" );

        // Hands in this module are shown at scale 70.
        set.Track( 0, true ).AddWait( 0.6f, delegate() {
            F0HandContainer1.transform.localScale = Vector3.one * 70;
            F0Hand1.Reset();
            F0Hand1.AnimationName = "swipeLeft";
        });
        set.Track( 0, true ).AddWait( 0.2f );
        set.Track( 0, true ).AddUIMoveBy( F0SwipeTile1, new Vector3( -86, 0 ), 0.5f, EaseType.EaseInOutQuad );
        set.Track( 0, true ).AddWait( 0.5f, delegate() {
            F0HandContainer1.transform.localScale = Vector3.zero;
        });

        // At 1.3s, as the first swipe ends, each effect is switched off then on so it goes through
        // activation again even if still active. The first ice piece disappears and the second
        // takes the lighter sprite.
        set.Track( 1, true ).AddWait( 1.3f, delegate() {
            for (int i = 0; i < F0IceEffects.Count; i++ )
            {
                F0IceEffects[ i ].SetActive( false );
                F0IceEffects[ i ].SetActive( true );
            }
            F0Ice[ 0 ].gameObject.SetActive( false );
            F0Ice[ 1 ].sprite = mFrozen1;
        });

        // match burst for row 0
        for (int i = 0; i < F0MatchTiles1.Count; i++ )
        {
            set.Track( 10 + i, true ).AddWait( 1.3f );
            set.Track( 10 + i, true ).AddScaleTo( F0MatchTiles1[ i ].gameObject, Vector3.zero, 0.7f, EaseType.EaseInBack );
        }

        set.Track( 2, true ).AddWait( 3.0f, delegate() {
            F0HandContainer2.transform.localScale = Vector3.one * 70;
            F0Hand2.Reset();
            F0Hand2.AnimationName = "swipeDown";
        });
        set.Track( 2, true ).AddWait( 0.2f );
        set.Track( 2, true ).AddUIMoveBy( F0SwipeTile2, new Vector3( 0, -86 ), 0.5f, EaseType.EaseInOutQuad );
        set.Track( 2, true ).AddWait( 0.5f, delegate() {
            F0HandContainer2.transform.localScale = Vector3.zero;
        });

        // At 3.7s, when the second swipe ends, only effect 1 restarts and the second ice piece is
        // hidden.
        set.Track( 3, true ).AddWait( 3.7f, delegate() {
            F0IceEffects[ 1 ].SetActive( false );
            F0IceEffects[ 1 ].SetActive( true );
            F0Ice[ 1 ].gameObject.SetActive( false );

        });

        // match burst for row 1
        for (int i = 0; i < F0MatchTiles2.Count; i++ )
        {
            set.Track( 20 + i, true ).AddWait( 3.7f );
            set.Track( 20 + i, true ).AddScaleTo( F0MatchTiles2[ i ].gameObject, Vector3.zero, 0.7f, EaseType.EaseInBack );
        }

        // Holds the pass to 6.0s, well after the last shrink ends at 4.4s.
        set.Track( 9, true ).AddWait( 6.0f );

        LoopSet( set, StartFrame0 );
    }

    void StartFrame1()
    {
        ResetAllObjects();

        RedTween.Set set = RedTween.CreateSet( "Frame1Loop" );

        set.Track( 0, true ).AddWait( 0.6f, delegate() {
            F1HandContainer1.transform.localScale = Vector3.one * 70;
            F1Hand1.Reset();
            F1Hand1.AnimationName = "swipeRight";
        });
        set.Track( 0, true ).AddWait( 0.4f );
        // The slide runs from 1.0 to 1.5s, when the surrounding tiles start shrinking; its
        // callback starts the burst animation and restarts the burst object by toggling it off and
        // on.
        set.Track( 0, true ).AddUIMoveBy( F1SunflowerContainer, new Vector3( 94, 0 ), 0.5f, EaseType.EaseInOutQuad, delegate() {
            F1Sunflower.AnimationName = "burst";
            F1FlowerBurst.SetActive(false);
            F1FlowerBurst.SetActive(true);
        });
        set.Track( 0, true ).AddWait( 0.3f, delegate() {
            F1HandContainer1.transform.localScale = Vector3.zero;
        });

        for (int i = 0; i < F1Burst1.Count; i++ )
        {
            set.Track( 10 + i, true ).AddWait( 1.5f );
            set.Track( 10 + i, true ).AddScaleTo( F1Burst1[ i ], Vector3.zero, 0.55f, EaseType.EaseInBack );
        }

        // Stretches track 0 to 3.3s (0.6+0.4+0.5+0.3+1.5), longer than the tile shrinks ending at
        // 2.05s.
        set.Track( 0, true ).AddWait( 1.5f );

        LoopSet( set, StartFrame1 );
    }
}
