/*
 * Runs the map's heads-up display. It shows lives and gems at the top, a quote journal at the
 * bottom and indicators for completed slices, plus either a challenge banner or an episode alert.
 * Initialize offsets both bars by 200 units; Enter slides them back in and Exit slides them out.
 * Episode alerts load asynchronously from an asset bundle. The load callback first checks that the
 * HUD is still active and has no alert, and Exited destroys the alert.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class MapHudController : DialogController
{
    public RectTransform JournalRect;
    public GameObject BottomContent;
    public GameObject TopContent;
    public GameObject TopRight;
    public GameObject TopLeft;
    public GameObject TopCenter;
    public GameObject EpisodeAlertContainer;
    public GameObject EpisodeAlertButton;
    public GameObject BackToMap;
    public Image[] Slices;
    public GameObject QuoteJournalContainer;

    public string AreaName
    {
        get
        {
            // The map name of the chapter for the current area.
            return Game.Instance.ChapterList[Game.Instance.CurrentArea].Data.Map;
        }
    }

    public bool ShowingTopHud
    {
        get { return mShowingTopHud;  }
        set { mShowingTopHud = value; }
    }

    /// <summary>
    /// Starts true. Enter and Exit slide the top bar only while this is set, and ShowTopHud sets it
    /// again.
    /// </summary>
    private bool mShowingTopHud = true;

    /// <summary>
    /// Created in Initialize and emptied in Exited.
    /// </summary>
    private List<DialogModule> mActiveDialogs;
    private int mGems;
    private int mLives;
    private LevelMarkerEditorController mEditor;
    private int mStarCount;
    private SpineAnim mJournal;
    private EpisodeAlert Alert;
    private EventBannerObject _banner;

    public override bool Initialize( string name )
    {
        base.Initialize( name );
        mActiveDialogs = new List<DialogModule>();
        FillInventory();
        for( int i = 0; i < Slices.Length; ++i )
        {
            Slices[i].gameObject.SetActive( false );
        }

        // Both bars start offset by the same 200 units that Enter's slides move them back by.
        MoveBy( BottomContent, new Vector3( 0, -200, 0 ) );
        MoveBy( TopContent, new Vector3( 0, 200, 0 ) );

        mJournal = SpineAnimManager.Instance.GetSpineAnim( "QuoteBookPrefab", QuoteJournalContainer.transform, false );
        mJournal.PlayAnimation( "idle" );

        EpisodeAlertButton.SetActive( false );
        BackToMap.SetActive( false );
        
        // The episode refresh listener is added here and removed in Exit.
        Signal.AddListener( SigType.EpisodeRefresh, SetEpisodeContent, true ); // Listen for Episode refresh.

        return true;
    }

    private void InitForiPhoneX()
    {
        // On iPhone X the top content is anchored 40 units higher.
        if( !Globals.IsiPhoneX )
        {
            return;
        }

        RectTransform rt = TopContent.GetComponent<RectTransform>();
        if( rt == null )
        {
            return;
        }

        rt.anchoredPosition = new Vector2( 0, 40 );
    }

    public override void Enter()
    {
        base.Enter();
        SetSlices();

        // After 0.15 s the journal plays "slideUp" and returns to "idle" when that finishes.
        Wait.For( 0.15f, () => {
            mJournal.PlayAnimation( "slideUp", false, () => {
                mJournal.PlayAnimation( "idle" );
            } );
        } );

        // Entered is the bottom slide's completion callback, so the HUD counts as entered only
        // after the bottom bar arrives; the top slide has no callback.
        SlideUp( BottomContent, 200, 0.35f, Entered, 0.2f );

        if( mShowingTopHud )
        {
            if( Globals.IsiPhoneX )
            {
                // The top bar travels 240 on iPhone X instead of 200.
                SlideDown( TopContent, 240, 0.35f, null, 0.2f );
            }
            else
            {
                SlideDown( TopContent, 200, 0.35f, null, 0.2f );
            }
        }

        // Check if an event is running but the event info is null
        if( EpisodeManager.Instance.Current == null && EpisodeManager.Instance.Upcomming != null )
        {
            // A CompareTo result of -1 means TimeUntilStart is negative, so the upcoming episode
            // should already have started. Re-parsing then fills in Current.
            if( EpisodeManager.Instance.Upcomming.TimeUntilStart.CompareTo( TimeSpan.Zero ) == -1 )
            {
                EpisodeManager.Instance.ParseCurrentAndUpcoming();
            }
        }

        // An open challenge takes precedence, and the episode setup runs only when no challenge is
        // open.
        if( ChallengeManager.IsOpen() ) SetupChallengeEvent();
        else if( EpisodeManager.Instance.HasCurrentEpisode ) SetUpEpisode();
    }

    public void SetUpEpisode()
    {
        // Inside an episode, the back-to-map button replaces the centre content and the top
        // corners move to ±10. Outside an episode, the centre stays visible and the corners move
        // to ±40.
        if( Game.Instance.CurrentState == GameState.Episode )
        { 
            BackToMap.SetActive( true );
            TopCenter.SetActive( false );
            TopRight.GetComponent<RectTransform>().anchoredPosition = new Vector2( 10, -20 );
            TopLeft.GetComponent<RectTransform>().anchoredPosition = new Vector2( -10, -20 );
            return;
        }

        TopCenter.SetActive( true );
        TopRight.GetComponent<RectTransform>().anchoredPosition = new Vector2( 40, -20 );
        TopLeft.GetComponent<RectTransform>().anchoredPosition = new Vector2( -40, -20 );

        if( EpisodeManager.Instance.HasCurrentEpisode )
        {
            EpisodeAlertButton.SetActive( true );
            SetEpisodeContent();
        }
    }

    public void SetupChallengeEvent()
    {
        // The banner is skipped while already in an event or when there is no challenge info.
        if ( Game.Instance.CurrentState == GameState.Event || ChallengeManager.EventInfo == null ) return;

        // Create Banner.
        if ( _banner == null )
        {
            _banner = ChallengeManager.CreateBanner();
            _banner.transform.SetParent( transform, false );
            _banner.Setup();
        }

        _banner.Show( .75f );
    }

    private void ShowAlert()
    {
        if( Alert != null )
        {
            // On first sight the alert plays its first-time entry and the seen flag is saved by
            // episode id. Later visits use the normal Enter.
            if( EpisodeManager.Instance.Current.Seen )
            {
                Alert.Enter();
            }
            else
            {
                Alert.FirstTimeEnter();
                EpisodeManager.Instance.Current.Seen = true;
                SaveUtils.SaveEpisodeSeen( EpisodeManager.Instance.Current.Id );
            }
        }
    }

    public void ShowTopHud()
    {
        ShowingTopHud = true;
        if( Globals.IsiPhoneX )
        {
            SlideDown( TopContent, 240, 0.35f, null, 0.2f );
        }
        else
        {
            SlideDown( TopContent, 200, 0.35f, null, 0.2f );
        }
    }

    public override void Entered()
    {
        base.Entered();
    }

    public override void Exit( bool terminate )
    {
        base.Exit( terminate );

        mJournal.PlayAnimation( "slideDown" );

        // Exited is the bottom slide's completion callback, and it uses an ease-in curve on the
        // way out.
        SlideDown( BottomContent, 200, 0.25f, Exited, 0, EaseType.EaseInQuart );

        if( ShowingTopHud )
        {
            if( Globals.IsiPhoneX )
            {
                SlideUp( TopContent, 240, 0.25f, null, 0, EaseType.EaseInQuart );
            }
            else
            {
                SlideUp( TopContent, 200, 0.25f, null, 0, EaseType.EaseInQuart );
            }
        }

        Signal.RemoveListener( SigType.EpisodeRefresh, SetEpisodeContent );
    }

    public void Receive()
    {
        mJournal.PlayAnimation( "recieve" );
    }

    public void SetSlices()
    {
        // Completed slice numbers are 1-based, so slice number 3 lights Slices[2]. This only turns
        // indicators on; Initialize is what turns them all off.
        for( int i = 0; i < Game.Instance.Progress.CurrentPie.Completed.Count; ++i )
        {
            int index = GameUtils.GetSliceNumber( Game.Instance.Progress.CurrentPie.Completed[i] ) - 1;
            Slices[index].gameObject.SetActive( true );
        }
    }

    public override void Exited()
    {
        base.Exited();
        // Cleans up after the exit slide: it destroys the alert, hides the banner and empties the
        // module list.
        if( Alert != null )
        {
            GameObject.Destroy( Alert.gameObject );
            Alert = null;
        }

        if( _banner != null ) _banner.Hide();
        mActiveDialogs.Clear();
    }

    private void FillInventory()
    {
        // Lives go in the top-left group and gems in the top-right group.
        AddModule( "LivesModule", TopLeft );
        AddModule( "GemsModule", TopRight );
    }

    public void TerminateAlert()
    {
        if( Alert != null )
        {
            GameObject.Destroy( Alert.gameObject );
            Alert = null;
        }
    }

    public void SetEpisodeContent()
    {
        // Sanity checks
        if( ChallengeManager.IsOpen() ) return;
        if( !EpisodeManager.Instance.HasCurrentEpisode )
        {
            // With no current episode, the alert button is hidden and no asset is loaded.
            EpisodeAlertButton.SetActive( false );
            return;
        }

        if ( Game.Instance.CurrentState == GameState.Episode ) return;
        
        // Setup Event Button.
        EpisodeAlertButton.SetActive( true );
        
        // Load Episode.
        string name = "Episode" + EpisodeManager.Instance.Current.Id.ToString() + "_Alert.prefab";
        // The prefab name comes from the episode id, so id 7 gives "Episode7_Alert.prefab". A
        // failed load reports a catastrophic failure to EpisodeManager.
        AssetBundleManager.Instance.PreloadAsset( name, () => {
            HandleEpisodeAlertLoaded( name );
        }, FailLoadEpisode );
    }
    
    private void FailLoadEpisode()
    {
        EpisodeManager.Instance.CatastrophicFailure();
    }

    private void HandleEpisodeAlertLoaded( string name )
    {
        // The asset may arrive after the HUD has been hidden, and then it is ignored.
        if( !DialogManager.Instance.IsActiveUI( "MapHUD" ) ) return; // We've likely left the screen before our asset was loaded!

        // Repeated refresh signals do not stack alerts.
        if( Alert != null )
        {
            Logger.Log( "Found Existing Episode Alert.", Log.Severity.Info, LogTag.Episodes );
            return;
        }

        GameObject go = AssetBundleManager.Instance.GetAsset<GameObject>( name );
        if( go == null )
        {
            Logger.Log( "Could not find Event Asset " + name, Log.Severity.Assert, LogTag.Episodes );
            return;
        }

        // SetParent keeps world position by default, so the anchored position and scale are reset
        // after reparenting.
        GameObject newly = Instantiate( go, Vector3.zero, Quaternion.identity );
        newly.transform.SetParent( EpisodeAlertContainer.transform );
        Alert = newly.GetComponent<EpisodeAlert>();
        if( Alert != null )
        {
            Alert.Rect.anchoredPosition3D = Vector3.zero;
            Alert.Rect.localScale = Vector3.one;
            Alert.Initialize();
            ShowAlert();
        }
        else
        {
            // Destroy, something is wrong.
            Logger.Log( "Error: The event Alert does not have its Alert Script attached.", Log.Severity.Assert, LogTag.Episodes );
            TerminateAlert();
        }
    }

    public void ResetTutorials()
    {
        // Used tutorials are saved first, and the tutorial state is then refreshed.
        Game.Instance.Tutorials.SaveUsedTutorials( true );
        Game.Instance.Tutorials.RefreshTutorials();
    }

    public void RefreshColors()
    {
        // Both quote colour bindings are refreshed by key.
        UIBindings.Instance.Refresh( "QuoteColor" );
        UIBindings.Instance.Refresh( "AltQuoteColor" );
    }

    public void Journal()
    {
        // Taps are ignored while the HUD is sliding in or out. Otherwise the quote browser opens
        // and the HUD hides.
        if( IsEntering || IsExiting )
        {
            return;
        }

        DialogManager.Instance.Show( "QuoteBrowserDialog" );
        DialogManager.Instance.Hide( "MapHUD" );
    }

    public void NavigateChapters()
    {
        DialogManager.Instance.Show( "ChapterNavigationDialog" );
    }

    public void UnlockLevels()
    {
        Game.Instance.UnlockAllLevels();
    }

    public void SelectCurrentEpisode()
    {
        // This dereferences the current episode, so it expects one to exist.
        Debug.Log( "[MapHud]: Select Current Event:" + EpisodeManager.Instance.Current.Data.Name );
        if( Alert != null )
        {
            // The alert runs its selection and receives TransitionToEpisode as the callback to
            // continue with.
            Alert.Select( EpisodeManager.Instance.TransitionToEpisode );
        }
    }
    
    public void SelectBackToMap()
    {
        // Only acts while inside an episode.
        if( Game.Instance.CurrentState == GameState.Episode )
        {
            EpisodeManager.Instance.TransitionOut();
        }
    }
}
