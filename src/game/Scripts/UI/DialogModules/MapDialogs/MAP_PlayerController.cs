/*
 * The player's own map marker. SetPicture builds a sprite from the saved current picture,
 * SetAnchoredPosition pins the marker to a point of its parent, and a click closes the enclosing
 * menu panel and moves the map to the player's current active level.
 */
using UnityEngine;
using UnityEngine.UI;

public class MAP_PlayerController : DialogController
{
    public Image PlayerImage;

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

    public void SetPicture()
    {
        // Reset this player's picture.
        Texture2D texture = SaveUtils.GetCurrentPictureTexture( false );
        // The sprite covers the whole texture with a centred pivot, and each call creates a new
        // Sprite.
        Rect spriteRect = new Rect( 0, 0, (float)texture.width, (float)texture.height );
        Sprite sprite = Sprite.Create( texture, spriteRect, new Vector2( 0.5f, 0.5f ) );

        PlayerImage.sprite = sprite;
    }

    public void SetAnchoredPosition( Vector2 pos )
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        rt.anchorMin = pos;
        rt.anchorMax = pos;
    }

    public void GoToPlayer()
    {
        // The panel is the grandparent module. Nothing happens while it is missing or locked.
        MenuPanelController panel = (MenuPanelController)ModuleParent.ModuleParent;
        if( panel == null || panel.Locked )
        {
            return;
        }

        panel.ForceClose( () => {
            Game.Instance.TransitionToLevelOnMap( Game.Instance.Progress.CurrentActiveLevel );
        } );
    }
}
