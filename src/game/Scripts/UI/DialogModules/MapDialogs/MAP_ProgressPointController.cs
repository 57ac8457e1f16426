/*
 * Draws one progress point of a pie slice on the map. Initialize links six LifeFocusType themes to
 * six icon objects, with names that do not match one-to-one (Love to Relationships, Nature to
 * Growth, Creativity to Happiness, Spirituality to Gratitude, Knowledge to Aspirations). SetData
 * then turns on theme icons, shows a goal marker, or colours the completed marker. Initialize must
 * run before SetData, and running it twice would throw on the duplicate dictionary keys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MAP_ProgressPointController : DialogController
{
    public GameObject PieIcon;
    public Image GoalMarker;
    public Image CompletedMarker;
    public GameObject Relationships;
    public GameObject Wellness;
    public GameObject Growth;
    public GameObject Gratitude;
    public GameObject Happiness;
    public GameObject Aspirations;

    private int mPie;
    private int mSlice;
    private LifeFocusType mTheme;
    private Dictionary<LifeFocusType, GameObject> mSlices = new Dictionary<LifeFocusType, GameObject>();

    /// <summary>
    /// Initialize the Dialog controller as normal.
    /// </summary>
    public override bool Initialize( string name )
    {
        base.Initialize( name );

        mSlices.Add( LifeFocusType.Wellness, Wellness );
        mSlices.Add( LifeFocusType.Love, Relationships );
        mSlices.Add( LifeFocusType.Nature, Growth );
        mSlices.Add( LifeFocusType.Creativity, Happiness );
        mSlices.Add( LifeFocusType.Spirituality, Gratitude );
        mSlices.Add( LifeFocusType.Knowledge, Aspirations );

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public void SetData( int pie, int slice )
    {
        mPie = pie;
        mSlice = slice;

        // Slice 5 is the last point of a pie and carries the pie icon with the themes collected so
        // far.
        if( mSlice == 5 ) // Add the icons.
        {
            PieIcon.SetActive( true );

            for( int i = 0; i < 6; ++i )
            {
                // For i below 5, slice i's icon is shown once the next slice i+1 has a theme.
                // Otherwise slice 5's theme is shown, but only if the next pie exists and its
                // first slice has a theme. For example, in a pie with slices 0 to 2 themed, i=0
                // and i=1 show slices 0 and 1. At i=2, slice 3 is unthemed, so slice 5's theme
                // appears only if the next pie has begun.
                if( i < 5 && Game.Instance.Progress.SliceHasTheme( pie, i + 1 ) )  // Last slice doesn't have an icon.
                {
                    LifeFocusType t = Game.Instance.Progress.GetSliceTheme( pie, i );
                    // Themes with no icon entry are skipped rather than looked up, which would
                    // throw.
                    if( mSlices.ContainsKey( t ) == false )
                    {
                        continue;
                    }
                    mSlices[t].SetActive( true );
                }
                else if( Game.Instance.Progress.Pies.Count > ( pie + 1 ) && Game.Instance.Progress.SliceHasTheme( pie + 1, 0 ) )
                {
                    LifeFocusType t = Game.Instance.Progress.GetSliceTheme( pie, 5 );
                    if( mSlices.ContainsKey( t ) == false )
                    {
                        continue;
                    }
                    mSlices[t].SetActive( true );
                }
            }
        }
        else if( Game.Instance.Progress.SliceHasTheme( mPie, mSlice ) )
        {
            // A themed slice counts as done: the goal marker is hidden and the completed marker
            // takes the theme's icon colour.
            PieIcon.SetActive( false );
            GoalMarker.gameObject.SetActive( false );
            CompletedMarker.color = ColorUtils.GetThemeIconColor( Game.Instance.Progress.GetSliceTheme( mPie, mSlice ) );
        }
        else
        {
            // An unthemed slice is still a goal, so only the goal marker is shown.
            PieIcon.SetActive( false );
            GoalMarker.gameObject.SetActive( true );
            CompletedMarker.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Shows the pie icon with every themed slice's icon for the whole pie.
    /// </summary>
    public void SetData( int pie )
    {
        PieIcon.SetActive( true );

        for( int i = 0; i < 6; ++i )
        {
            if( Game.Instance.Progress.SliceHasTheme( pie, i ) ) // Add the icons.
            {
                LifeFocusType t = Game.Instance.Progress.GetSliceTheme( pie, i );
                if( mSlices.ContainsKey( t ) == false )
                {
                    continue;
                }
                mSlices[t].SetActive( true );
            }
        }
    }

    public void GoToThisSlice()
    {
        // The panel is the grandparent module. It must exist and be unlocked before it is closed
        // and the map moves to this slice.
        MenuPanelController panel = (MenuPanelController)ModuleParent.ModuleParent;
        if( panel == null || panel.Locked )
        {
            return;
        }

        panel.ForceClose( () => {
            Game.Instance.TransitionToSliceOnMap( mPie, mSlice );
        } );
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
