/// <summary>
/// A tile washed away by a water drag, with a splash.
/// </summary>
public class TileSplashRemoveAction : TileRemoveAction
{
    public TileSplashRemoveAction(GameTile tile) : base(tile)
    {
        mTime = 0.25f;
        mEffect = "TileRemoveEffectSplash";
    }
}
