/*
 * A friend marker tied to one level. It pops in when initialized by tweening its scale up from
 * zero over half a second with an ease-out-back curve. On click it closes the active
 * "MenuPanelDialog" and moves the map to the stored level.
 */
using UnityEngine;
using UnityEngine.UI;

public class MAP_FriendController : DialogController
{
    public Image FriendPicture;

    private long mLevelId;

    /// <summary>
    /// Initialize the Dialog controller as normal.
    /// </summary>
    public override bool Initialize( string name )
    {
        base.Initialize( name );

        // Starting at scale 0 keeps the marker from appearing at full size before the tween drives
        // Resize.
        Resize( 0 );
        Tween.CreateSequence( "ScaleFriend", gameObject, null ).AddClip( Tween.OnUpdate( Resize, 0.5f, EaseType.EaseOutBack ) ).Play();

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public void SetData( long levelId )
    {
        mLevelId = levelId;
    }

    public void GoToFriend()
    {
        // The panel is found by dialog name, not through the module parents. A missing or locked
        // panel makes the click do nothing.
        MenuPanelController panel = (MenuPanelController)DialogManager.Instance.GetActiveDialog( "MenuPanelDialog" );
        if( panel == null || panel.Locked )
        {
            return;
        }

        panel.ForceClose( () => {
            Game.Instance.TransitionToLevelOnMap( mLevelId );
        } );
    }

    public override void Enter()
    {
        base.Enter();

        Entered();
    }

    private void Resize( float f )
    {
        gameObject.transform.localScale = Vector3.one * f;
    }

    public override void Exit( bool terminate )
    {
        base.Exit( terminate );

        Exited();
    }
}
