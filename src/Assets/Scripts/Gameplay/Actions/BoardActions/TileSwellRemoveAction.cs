/// <summary>
/// A tile caught in a bomb blast swells, then bursts.
/// </summary>
public class TileSwellRemoveAction : TileRemoveAction
{
    public TileSwellRemoveAction(GameTile tile, float delay) : base(tile)
    {
        mDelay = delay;
        mTime = 0.3f;
        mBoosted = true;
    }

    protected override float Size(float t)
    {
        return (t < 0.5f) ? 1f + 0.6f * t : 1.3f * (1f - t) / 0.5f;
    }
}
