/*
 * Shows one chapter segment of the map menu: its level range and stars, or a "coming soon"
 * placeholder for the final segment. SetData(int) also creates a portal object in the "Game"
 * scene. LateUpdate then moves that portal every frame so it stays over PosMarker, even though the
 * two are drawn by different cameras. DestroyPortal removes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MAP_ChapterSegmentController : DialogController
{
    public Text StarText;
    public Text LevelRange;
    public Text LevelRangeBack;
    public Image Fade;
    public GameObject PosMarker;

    private int mPie;
    private int mSlice;
    private int mChapter;
    private GameObject mPortal;

    /// <summary>
    /// Initialize the Dialog controller as normal.
    /// </summary>
    public override bool Initialize( string name )
    {
        base.Initialize( name );

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public void LateUpdate()
    {
        // There is nothing to track before MakePortal has run. Unity's null check also treats a
        // destroyed portal as null.
        if( mPortal == null || PosMarker == null )
        {
            return;
        }

        // The marker's position goes through viewport coordinates, from the "UI" camera to the
        // "Alert" camera, so the portal lands at the same screen spot even though the cameras
        // differ.
        Vector3 pos = CameraManager.Instance.GetCamera( "UI" ).WorldToViewportPoint( PosMarker.transform.position );

        mPortal.transform.position = CameraManager.Instance.GetCamera( "Alert" ).ViewportToWorldPoint( pos );
    }

    public void SetData( int chapter )
    {
        mChapter = chapter;

        Chapter ch = Game.Instance.ChapterList[mChapter];

        // Only the first chapter gets the 500x500 fade.
        if( mChapter == 0 )
        {
            Fade.GetComponent<RectTransform>().sizeDelta = new Vector2( 500, 500 );
        }
                                   
        int min = Game.Instance.GetUltimateLevelOrder( ch.Levels[0] );
        // The range starts at the first level's order. The end defaults to min + level count and
        // is replaced by the last level's own order when that level's id is positive. For example,
        // a first order of 41 with 10 levels and a last id of 0 gives 41-51.
        long maxID = ch.Levels[ch.Levels.Count - 1];
        int max = min + ch.Levels.Count;
        if( maxID > 0 )
        {
            max = Game.Instance.GetUltimateLevelOrder( maxID );
        }

        int stars = 0;
        for( int i = 0; i < ch.Levels.Count; ++i )
        {
            stars += SaveUtils.GetLevelSaveData( ch.Levels[i] ).StarCount;
        }

        // The text update is deferred through Wait.For with a 0 delay. The null check skips it if
        // the text object is gone by then.
        Wait.For( (float)0, () => {
            if( LevelRange == null )
            {
                return;
            }
            SetLevelRange( min, max );
            // Each level can earn 3 stars, so 10 levels give a total of 30.
            SetStarCount( stars, ch.Levels.Count * 3 );
        }, true );

        // Each call creates a fresh portal, and mPortal keeps only the newest one.
        MakePortal();
    }

    public void SetData( bool last )
    {
        // Only true is meant to be passed. False logs an assert and leaves the segment unchanged.
        if( !last )
        {
            Logger.Log( "You're calling this function incorrectly.", Log.Severity.Assert, LogTag.Dialogs );
            return;
        }

        StarText.text = "?/?";
        // The localized "coming soon" text is upper-cased, and the back label copies it.
        LevelRange.text = CSVManager.Get( "GameText", "ui_comingSoon", CSVManager.Language ).ToUpper();
        LevelRangeBack.text = LevelRange.text;
    }
    
    public void MakePortal()
    {
        mPortal = ResourceManager.Create( "UIPortalPrefab" );
        SceneManager.Instance.MoveToScene( mPortal, "Game" );
        mPortal.GetComponent<UIPortalPrefab>().Initialize( mChapter );
    }

    public void DestroyPortal()
    {
        if( mPortal == null )
        {
            return;
        }
        GameObject.Destroy( mPortal );
    }

    public void GoToChapter()
    {
        // Navigation needs a themed slice at mPie/mSlice and an enclosing panel that exists and is
        // not locked.
        if( !Game.Instance.Progress.SliceHasTheme( mPie, mSlice ) )
        {
            return;
        }

        MenuPanelController panel = (MenuPanelController)ModuleParent.ModuleParent;
        if( panel == null || panel.Locked )
        {
            return;
        }

        // The map's modal lock is released before the map moves to the start (percent 0) of this
        // chapter.
        panel.ForceClose( () => {
            if( Game.Instance.CurrentMapManager != null )
            {
                Game.Instance.CurrentMapManager.ModalUnlock();
            }
            Game.Instance.TransitionToPercentOnMap( mChapter, 0.0f );
        } );
    }

    public void SetAnchoredPosition( Vector2 pos )
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        rt.anchorMin = pos;
        rt.anchorMax = pos;
    }

    public void SetStarCount( int earned, int total )
    {
        StarText.text = earned.ToString() + "/" + total.ToString();
    }

    public void SetLevelRange( int min, int max )
    {
        // The localized "levels" word is upper-cased and followed by the range, so min 41 and max
        // 50 end with " 41-50".
        LevelRange.text = CSVManager.Get( "GameText", "ui_levels", CSVManager.Language ).ToUpper() + " " + min.ToString() + "-" + max.ToString();
    }

    public override void Enter()
    {
        base.Enter();

        Entered();
    }

    public override void Exit( bool terminate )
    {
        base.Exit( terminate );

        Exited();
    }
}
