/*
 * A jump point on the map road. It stores a chapter and a road position and, on JumpToMap, closes
 * the active "MenuPanelDialog" and moves the map there.
 */
using UnityEngine;

public class MAP_RoadJumpController : DialogController
{
    public CircleCollider2D Collider;

    private float mRoadPosition;
    private int mChapter;

    public override bool Initialize( string name )
    {
        base.Initialize( name );

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public void SetData( int chapter, float pos )
    {
        mChapter = chapter;
        // The position is passed unchanged to TransitionToPercentOnMap; chapter segments pass 0.0
        // for a chapter's start.
        mRoadPosition = pos;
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

    public void JumpToMap()
    {
        // With no active or an unlocked-free panel, meaning a missing or locked one, the tap is
        // ignored.
        MenuPanelController panel = (MenuPanelController)DialogManager.Instance.GetActiveDialog( "MenuPanelDialog" );
        if( panel == null || panel.Locked )
        {
            return;
        }

        panel.ForceClose( () => {
            Game.Instance.TransitionToPercentOnMap( mChapter, mRoadPosition );
        } );
    }
}
