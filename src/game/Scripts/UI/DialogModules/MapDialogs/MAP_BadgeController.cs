/*
 * Fills a badge for one slice of one pie with the theme icon and colours, the stars earned against
 * the maximum, and the span of level orders in that slice. SetData stores pie and slice.
 * GoToThisSlice reads them later, so SetData must run first. A click closes the menu panel two
 * module levels up and then moves the map to that slice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MAP_BadgeController : DialogController
{
    public Image HighlightRing;
    public Image InnerCircle;
    public Image Icon;
    public Text StarText;
    public Text LevelRange;

    private int mPie;
    private int mSlice;

    public override bool Initialize( string name )
    {
        base.Initialize( name );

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
        LifeFocusType theme = Game.Instance.Progress.GetSliceTheme( pie, slice );
        string packName = GameUtils.GetNaturalThemeName( theme );

        // GameUtils returns "Unknown" when the slice has no usable theme. In that case a lock icon
        // is shown at 70% scale instead of the theme icon.
        if( packName != "Unknown" )
        {
            Icon.sprite = ResourceManager.GetSprite( "Icon_" + packName );
            Icon.gameObject.transform.localScale = Vector3.one;
        }
        else
        {
            Icon.sprite = ResourceManager.GetSprite( "Icon_Lock" );
            Icon.gameObject.transform.localScale = Vector3.one * 0.7f;
        }
        Icon.color = ColorUtils.GetThemeBadgeIconColor( theme );
        InnerCircle.color = ColorUtils.GetThemeBadgeInnerColor( theme );
        HighlightRing.color = ColorUtils.GetThemeBadgeBorderColor( theme );
        
        List<long> levels = Game.Instance.Progress.GetLevelsInProgressPack( pie, slice );

        // Each level adds its stars and 3 possible stars, and the lowest and highest ultimate
        // orders are kept. For example, levels with orders 12, 10 and 14 and stars 3, 2 and 0 give
        // "5/9" and "10-14".
        if( levels.Count > 0 )
        {
            int minOrder = 99999;
            int maxOrder = 0;
            int stars = 0;
            int total = 0;
            for( int i = 0; i < levels.Count; ++i )
            {
                int ult = Game.Instance.GetUltimateLevelOrder( levels[i] );
                if( minOrder > ult )
                {
                    minOrder = ult;
                }
                if( maxOrder < ult )
                {
                    maxOrder = ult;
                }
                LevelSaveData level = SaveUtils.GetLevelSaveData( levels[i] );
                stars += level.StarCount;
                total += 3;
            }

            SetStarCount( stars, total );
            SetLevelRange( minOrder, maxOrder );
        }
        else
        {
            // A pack with no levels shows "0/0" and "?/?".
            SetStarCount( 0, 0 );
            LevelRange.text = "?/?";
        }
    }

    public void GoToThisSlice()
    {
        // Slices without a theme cannot be navigated to.
        if( !Game.Instance.Progress.SliceHasTheme( mPie, mSlice ) )
        {
            return;
        }

        // The panel is this module's grandparent, and the cast to MenuPanelController throws if it
        // is some other type. The map transition runs in the callback handed to ForceClose.
        MenuPanelController panel = (MenuPanelController)ModuleParent.ModuleParent;

        panel.ForceClose( () => {
            Game.Instance.TransitionToSliceOnMap( mPie, mSlice );
        } );
    }
    
    public void SetAnchoredPosition( Vector2 pos )
    {
        // Setting both anchors to the same normalized point pins the badge to that spot in its
        // parent; (0.5, 0.5) is the centre.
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
        LevelRange.text = min.ToString() + "-" + max.ToString();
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
