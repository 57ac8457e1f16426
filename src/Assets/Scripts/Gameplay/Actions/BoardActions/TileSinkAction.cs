using UnityEngine;

/// <summary>
/// A drop item that reached an edge-fall sinks off the board and is collected.
/// </summary>
public class TileSinkAction : TileAction
{
    public TileSinkAction(GameTile tile) : base(tile)
    {
    }

    public override bool Start()
    {
        base.Start();
        if (mTile == null)
        {
            End();
            return true;
        }

        Vector3 start = mTile.transform.position;
        Vector3 end = start + new Vector3(0f, -Globals.Grid.SquareDimensions.y, 0f);
        Animate(0f, 0.5f, (float t) =>
        {
            mTile.transform.position = Vector3.Lerp(start, end, t);
            mTile.SetOpacity(1f - t);
        }, Sink);
        return true;
    }

    void Sink()
    {
        if (mTile != null)
        {
            // a sunk item counts for its objective (acorns: DropSeeds), its collect effect flying to the counter
            Globals.Level.Goals.SetupCollectObjectiveEffect(GameUtils.GetObjectiveTypeFromGameTile(mTile.Type), mTile.transform.position);
            Globals.Board.DestroyTileObject(mTile, mTile.Index, true);
        }
        End();
    }
}
