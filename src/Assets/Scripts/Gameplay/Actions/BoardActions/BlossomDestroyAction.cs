/// <summary>
/// A blossom caught by a boost is destroyed at once.
/// </summary>
public class BlossomDestroyAction : BlossomBreakAction
{
    public BlossomDestroyAction(GameTile tile) : base(tile)
    {
        mDelay = 0.2f;
    }
}
