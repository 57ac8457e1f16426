/*
 * A map path segment whose completed part grows with progress, set through SetProgress; Enter and
 * Exit finish at once.
 */
using UnityEngine;

public class MAP_PathController : DialogController
{
    public RectTransform Completed;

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

    public void SetProgress( float progress )
    {
        // Progress moves the top anchor of the Completed rect. With its anchorMin.y at 0, a value
        // of 0.25 fills the bottom quarter of the path.
        Completed.anchorMax = new Vector2( 1, progress );
    }
}
