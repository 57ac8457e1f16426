/*
 * Drives three looping tutorial animations for dispenser tiles, picked by frame number in
 * StartFrame. Each frame method first calls ResetAllObjects to put every lid, tile, hand and bar
 * back in its start pose. It then builds a named RedTween set of numbered tracks: steps on one
 * track follow each other, so the leading wait on a track sets when it starts. Callbacks show or
 * hide the hands and change bar fills at fixed moments, and LoopSet is handed the same frame
 * method, so every pass resets and rebuilds the set from scratch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LSN_Dispenser : LessonModule
{
    public RectTransform DispenserTop1;

    public SkeletonAnimation Hand1;
    /// <summary>
    /// Hands are shown or hidden by scaling their container: zero hides it and 50 is the visible
    /// size used by the frame timelines.
    /// </summary>
    public GameObject Hand1Container;
    public SkeletonAnimation Hand2;
    public GameObject Hand2Container;

    public RectTransform SwipeTile1;
    public RectTransform SwipeTile2;
    public RectTransform SwipeTile3;

    /// <summary>
    /// MatchTiles2 needs at least as many entries as MatchTiles1, because ResetAllObjects walks
    /// both lists with MatchTiles1's count.
    /// </summary>
    public List<RectTransform> MatchTiles1;
    public List<RectTransform> MatchTiles2;
    public List<RectTransform> SimpleCascade;

    public RectTransform DispCascade1;
    public List<RectTransform> DispCascade2;
    public Image FillBar1;
    public Image ZoomBar1;


    public List<RectTransform> F1DispenserTops;
    public List<RectTransform> F1Cascade;
    public List<GameObject> F1Match;
    public RectTransform F1MovingTile;

    public GameObject F1HandContainer;
    public SkeletonAnimation F1Hand;
    public List<Image> F1Bars;

    public List<RectTransform> F2Cascade;
    public RectTransform F2MovingTile;
    public List<GameObject> F2Match;
    public GameObject F2HandContainer;
    public SkeletonAnimation F2Hand;
    public RectTransform F2DispenserTop;


    #region - Overrides
    public override void Initialize()
    {
        base.Initialize();

        ResetAllObjects();
    }

    protected override void StartFrame( int frame )
    {
        base.StartFrame( frame );
        switch (frame)
        {
            case 0: StartFrame0(); break;
            case 1: StartFrame1(); break;
            case 2: StartFrame2(); break;
            default: Logger.Log("Frame " + frame.ToString() + " has not been implemented in this lesson module.", 3, LogTag.Default); break;
        }
    }

    public override void Terminate()
    {
        base.Terminate();

    }
    #endregion


    /// <summary>
    /// Restores the pose every timeline starts from: lids and tiles at zero offset, hands and
    /// dispenser-spawned tiles at scale zero until a callback reveals them, and match tiles at full
    /// size. The tweens move objects by relative offsets, so without this reset each loop would
    /// start from where the last one ended.
    /// </summary>
    private void ResetAllObjects()
    {
        DispenserTop1.transform.localPosition = Vector3.zero;

        Hand1Container.transform.localScale = Vector3.zero;
        Hand2Container.transform.localScale = Vector3.zero;

        SwipeTile1.anchoredPosition = Vector2.zero;
        SwipeTile2.anchoredPosition = Vector2.zero;
        SwipeTile3.anchoredPosition = Vector2.zero;

        for (int i = 0; i < MatchTiles1.Count; i++ )
        {
            MatchTiles1[i].localScale = Vector2.one;
            MatchTiles2[i].localScale = Vector2.one;
        }

        for (int i = 0; i < SimpleCascade.Count; i++)
        {
            SimpleCascade[i].anchoredPosition = Vector2.zero;
        }

        DispCascade1.anchoredPosition = Vector2.zero;
        DispCascade1.localScale =  Vector2.zero;

        for (int i = 0; i < DispCascade2.Count; i++)
        {
            DispCascade2[i].anchoredPosition = Vector2.zero;
            DispCascade2[i].localScale = Vector2.zero;
        }

        // Frame 0's bars start almost empty at 0.05 and are raised by callbacks, while frame 1's
        // bars below start full at 1 and drop to 0.05.
        FillBar1.fillAmount = 0.05f;
        ZoomBar1.fillAmount = 0.05f;

        // Uses a fixed count of three, not each list's Count, so these F1 lists and the F2 lists
        // below need at least three items.
        for ( int i = 0; i < 3; i++ )
        {
            F1DispenserTops[i].anchoredPosition = Vector2.zero;

            F1Cascade[i].anchoredPosition = Vector2.zero;
            F1Cascade[i].localScale = Vector3.zero;

            F1Match[i].transform.localScale = Vector3.one;
            F1Bars[i].fillAmount = 1;
        }

        F1HandContainer.transform.localScale = Vector3.zero;
        F1MovingTile.anchoredPosition = Vector2.zero;

        for (int i = 0; i < 3; i++ )
        {
            F2Cascade[i].anchoredPosition = Vector2.zero;
            F2Cascade[i].localScale = Vector2.zero;
            F2Match[i].transform.localScale = Vector3.one;
        }

        F2DispenserTop.anchoredPosition = Vector2.zero;
        F2HandContainer.transform.localScale = Vector3.zero;
        F2MovingTile.anchoredPosition = Vector2.zero;
    }

    private void StartFrame0()
    {
        ResetAllObjects();

        // Timeline in seconds: the first swipe runs 0.8–1.3, its matches shrink 1.3–2.0, the
        // cascades fall at 2.0, the second swipe runs 3.2–3.7, its matches shrink 3.7–4.4, and the
        // dispenser tiles drop from 4.4.
        RedTween.Set set = RedTween.CreateSet( "Frame0Loop" );
        // trigger dispenser lid
        set.Track( 0, true ).AddWait( 1.7f );
        set.Track( 0, true ).AddUIMoveBy( DispenserTop1, new Vector3( 0, 20, 0 ), 0.3f, EaseType.EaseInOutQuad );
        set.Track( 0, true ).AddWait( 0.3f );
        set.Track( 0, true ).AddUIMoveBy( DispenserTop1, new Vector3( 0, -20, 0 ), 0.2f, EaseType.EaseInOutQuad );

        // Display hand and swipe swipe tile down
        set.Track( 1, true ).AddWait( 0.6f, delegate() {
            Hand1Container.transform.localScale = Vector3.one * 50;
            Hand1.Reset();
            Hand1.AnimationName = "swipeDown";
        });
        set.Track( 1, true ).AddWait( 0.2f );
        // The two tiles trade places: SwipeTile1 moves down 68 while track 2 moves SwipeTile2 up
        // 68 in the same 0.8–1.3 window, 68 being the step the cascades also use.
        set.Track( 1, true ).AddUIMoveBy( SwipeTile1, new Vector3( 0, -68 ), 0.5f, EaseType.EaseInOutQuad );
        set.Track( 1, true ).AddWait( 0.5f, delegate() {
            Hand1Container.transform.localScale = Vector3.zero;
        });

        set.Track( 2, true ).AddWait( 0.8f );
        set.Track( 2, true ).AddUIMoveBy( SwipeTile2, new Vector3( 0, 68 ), 0.5f, EaseType.EaseInOutQuad );

        // match burst
        for (int i = 0; i < MatchTiles1.Count; i++ )
        {
            // One track per match tile, so all of them start shrinking together at 1.3s, just as
            // the swipe ends.
            set.Track( 30 + i, true ).AddWait( 1.3f );
            set.Track( 30 + i, true ).AddScaleTo( MatchTiles1[ i ].gameObject, Vector3.zero, 0.7f, EaseType.EaseInBack );
        }

        // simple cascade
        for (int i = 0; i < SimpleCascade.Count; i++ )
        {
            set.Track( 100 + i, true ).AddWait( 2.0f );
            set.Track( 100 + i, true ).AddUIMoveBy( SimpleCascade[ i ], new Vector3( 0, -68 ), 0.3f, EaseType.EaseInQuad );
        }

        // simple cascade from dispenser
        set.Track( SimpleCascade.Count, true ).AddWait( 2.0f, delegate() {
            DispCascade1.localScale = Vector3.one;

        });
        set.Track( SimpleCascade.Count, true ).AddUIMoveBy( DispCascade1, new Vector3( 0, -76 ), 0.3f, EaseType.EaseInQuad );

        // At 2.1s, while the first cascade is falling, both bars rise from 0.05 to 0.2.
        set.Track( 3, true ).AddWait( 2.1f, delegate()
        {
            FillBar1.fillAmount = 0.2f;
            ZoomBar1.fillAmount = 0.2f;
        });

        set.Track( 4, true ).AddWait( 3.0f, delegate() {
            Hand2Container.transform.localScale = Vector3.one * 50;
            Hand2.Reset();
            Hand2.AnimationName = "swipeLeft";
        });
        set.Track( 4, true ).AddWait( 0.2f );
        set.Track( 4, true ).AddUIMoveBy( SwipeTile2, new Vector3( -68, 0 ), 0.5f, EaseType.EaseInOutQuad );
        set.Track( 4, true ).AddWait( 0.5f, delegate() {
            Hand2Container.transform.localScale = Vector3.zero;
        });

        set.Track( 5, true ).AddWait( 3.2f );
        set.Track( 5, true ).AddUIMoveBy( SwipeTile3, new Vector3( 68, 0 ), 0.5f, EaseType.EaseInOutQuad );

        // match burst
        for (int i = 0; i < MatchTiles2.Count; i++ )
        {
            set.Track( 40 + i, true ).AddWait( 3.7f );
            set.Track( 40 + i, true ).AddScaleTo( MatchTiles2[ i ].gameObject, Vector3.zero, 0.7f, EaseType.EaseInBack );
        }

        // desp cascade from dispenser
        for (int i = 0; i < DispCascade2.Count; i++ )
        {
            // Copies i for the callback, because a C# for-loop variable is shared across
            // iterations and a captured i would give every callback its final value.
            int which = i;
            // Tiles appear 0.2s apart from 4.4s and each raises the bars: which 0 to 3 gives fills
            // of 0.4, 0.6, 0.8 and 1.0.
            set.Track( 50 + i, true ).AddWait( 4.4f + (i * 0.2f), delegate() {
                DispCascade2[ which ].localScale = Vector3.one;
                FillBar1.fillAmount = 0.4f + ( 0.2f * (float) which );
                ZoomBar1.fillAmount = FillBar1.fillAmount;
            });
            // Earlier tiles fall further and for longer so the tiles stack from the bottom: i=0
            // drops 8+68*3=212 over 0.75s, i=3 drops only 8 over 0.3s. The formula expects at most
            // four tiles.
            set.Track( 50 + i, true ).AddUIMoveBy( DispCascade2[ i ], new Vector3( 0, -8 - (68 * (3-i)) ), 0.3f + (0.15f * (3-i)), EaseType.EaseInQuad );
        }

        // The lid opens at 4.1s, just before the dispenser tiles drop at 4.4, stays up 1.0s and
        // closes by 5.6s.
        set.Track( 6, true ).AddWait( 4.1f );
        set.Track( 6, true ).AddUIMoveBy( DispenserTop1, new Vector3( 0, 20, 0 ), 0.3f, EaseType.EaseInOutQuad );
        set.Track( 6, true ).AddWait( 1.0f );
        set.Track( 6, true ).AddUIMoveBy( DispenserTop1, new Vector3( 0, -20, 0 ), 0.2f, EaseType.EaseInOutQuad );

        // An empty track that keeps the pass running to 7.0s, past the last tween ending at 5.6s,
        // before the set loops.
        set.Track( 10, true ).AddWait( 7.0f );

        LoopSet( set, StartFrame0 );
    }

    /// <summary>
    /// Frame 1: three lids bob at 1.7s, the moving tile slides left 95 from 0.8 to 1.3s, the
    /// matches shrink from 1.3s, the cascade appears and drops at 2.0s, and every bar empties at
    /// 2.1s.
    /// </summary>
    void StartFrame1()
    {
        ResetAllObjects();

        RedTween.Set set = RedTween.CreateSet( "Frame1Loop" );

        for (int i = 0; i < F1DispenserTops.Count; i++ )
        {
            set.Track( 10 + i, true ).AddWait( 1.7f );
            set.Track( 10 + i, true ).AddUIMoveBy( F1DispenserTops[ i ], new Vector3( 0, 20, 0 ), 0.3f, EaseType.EaseInOutQuad );
            set.Track( 10 + i, true ).AddWait( 0.3f );
            set.Track( 10 + i, true ).AddUIMoveBy( F1DispenserTops[ i ], new Vector3( 0, -20, 0 ), 0.2f, EaseType.EaseInOutQuad );
        }

        set.Track( 1, true ).AddWait( 0.6f, delegate() {
            F1HandContainer.transform.localScale = Vector3.one * 50;
            F1Hand.Reset();
            F1Hand.AnimationName = "swipeLeft";
        });
        set.Track( 1, true ).AddWait( 0.2f );
        set.Track( 1, true ).AddUIMoveBy( F1MovingTile, new Vector3( -95, 0 ), 0.5f, EaseType.EaseInOutQuad );
        set.Track( 1, true ).AddWait( 0.5f, delegate() {
            F1HandContainer.transform.localScale = Vector3.zero;
        });

        for (int i = 0; i < F1Match.Count; i++ )
        {
            set.Track( 20 + i, true ).AddWait( 1.3f );
            set.Track( 20 + i, true ).AddScaleTo( F1Match[ i ].gameObject, Vector3.zero, 0.7f, EaseType.EaseInBack );
        }

        for (int i = 0; i < F1Cascade.Count; i++ )
        {
            int which = i;
            // Only the first cascade tile drops 72; the others drop 50.
            float delta = i == 0 ? 72 : 50;

            set.Track( 30 + i, true ).AddWait( 2.0f, delegate() {
                F1Cascade[ which ].localScale = Vector3.one;
            });
            set.Track( 30 + i, true ).AddUIMoveBy( F1Cascade[ i ], new Vector3( 0, -delta ), 0.3f, EaseType.EaseInQuad );
        }

        set.Track( 2, true ).AddWait( 2.1f, delegate() {
            for (int i = 0; i < F1Bars.Count; i++ )
            {
                F1Bars[ i ].fillAmount = 0.05f;
            }
        });

        set.Track( 3, true ).AddWait( 4.0f );

        LoopSet( set, StartFrame1 );
    }

    /// <summary>
    /// Frame 2: F2MovingTile is swiped left 68 from 0.8 to 1.3s, the matches shrink from 1.3s, the
    /// lid is up from 1.7 to 3.0s, and the cascade tiles appear 0.2s apart from 2.0s.
    /// </summary>
    void StartFrame2()
    {
        ResetAllObjects();

        RedTween.Set set = RedTween.CreateSet( "Frame2Loop" );

        set.Track( 0, true ).AddWait( 0.6f, delegate() {
            F2HandContainer.transform.localScale = Vector3.one * 50;
            F2Hand.Reset();
            F2Hand.AnimationName = "swipeLeft";
        });
        set.Track( 0, true ).AddWait( 0.2f );
        set.Track( 0, true ).AddUIMoveBy( F2MovingTile, new Vector3( -68, 0 ), 0.5f, EaseType.EaseInOutQuad );
        set.Track( 0, true ).AddWait( 0.5f, delegate() {
            F2HandContainer.transform.localScale = Vector3.zero;
        });

        set.Track( 1, true ).AddWait( 1.7f );
        set.Track( 1, true ).AddUIMoveBy( F2DispenserTop, new Vector3( 0, 20, 0 ), 0.3f, EaseType.EaseInOutQuad );
        set.Track( 1, true ).AddWait( 1.0f );
        set.Track( 1, true ).AddUIMoveBy( F2DispenserTop, new Vector3( 0, -20, 0 ), 0.2f, EaseType.EaseInOutQuad );

        for (int i = 0; i < F2Match.Count; i++ )
        {
            set.Track( 10 + i, true ).AddWait( 1.3f );
            set.Track( 10 + i, true ).AddScaleTo( F2Match[ i ].gameObject, Vector3.zero, 0.7f, EaseType.EaseInBack );
        }

        for (int i = 0; i < F2Cascade.Count; i++ )
        {
            int which = i;
            set.Track( 20 + i, true ).AddWait( 2.0f + (0.2f * i), delegate() {
                F2Cascade[ which ].localScale = Vector3.one;
            });
            // This uses the same fall formula as frame 0's dispenser cascade: i=0 falls 212 over
            // 0.75s, and i=2 falls 76 over 0.45s.
            set.Track( 20 + i, true ).AddUIMoveBy( F2Cascade[ i ], new Vector3( 0, -8 - (68 * (3-i)) ), 0.3f + (0.15f * (3-i)), EaseType.EaseInQuad );
        }


        // Keeps the pass running to 4.0s, past the lid closing at 3.2s.
        set.Track( 2, true ).AddWait( 4.0f );

        LoopSet( set, StartFrame2 );
    }
}
