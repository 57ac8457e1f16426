/// <summary>
/// A tile cleared by a boost wave: waits its turn, then pops quickly.
/// </summary>
public class TileQuickRemoveAction : TileRemoveAction
{
    public TileQuickRemoveAction(GameTile tile, float delay) : base(tile)
    {
        mDelay = delay;
        mTime = 0.1f;
        mBoosted = true;
    }
}
