using UnityEngine;

// A tile of the tile editor's drawer ("TileEditButton" module): its button picks the tile, its second child shows the tile, its third marks the pick.
public class TileEditButtonController : DialogController
{
    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }
}
