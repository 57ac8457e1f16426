// Editor options of a consumer (flowers it takes) or a firefly (its health).
public class ConsumerOptionsController : DialogController
{
    /// <summary>
    /// Set by SetTile and read by HandleConfirm, so SetTile must be called before confirming.
    /// </summary>
    private ObstacleTile mTile;

    private int mCount;
    public int Count
    {
        get { return mCount; }
        // Clamped to at least 1. A tile setting of 0 or less shows as 1, and decreasing stops
        // there.
        set { mCount = value < 1 ? 1 : value; UIBindings.Instance.Refresh("Count"); }
    }

    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate = false)
    {
        base.Exit(terminate);
        Exited();
    }

    public void SetTile(ObstacleTile tile)
    {
        mTile = tile;
        Count = tile.GetSettingsInt();
    }

    public void HandleIncrease()
    {
        Count++;
    }

    public void HandleDecrease()
    {
        Count--;
    }

    public void HandleConfirm()
    {
        ConsumerObstacle consumer = mTile as ConsumerObstacle;
        // A consumer takes the count as its flower number. Any other obstacle, such as a firefly,
        // takes it as health.
        if (consumer != null)
        {
            consumer.FlowerCount = mCount;
        }
        else
        {
            mTile.Health = mCount;
        }
        mTile.SetSprite();
        // The dialog removes itself by its own Name after the tile's sprite shows the new value.
        DialogManager.Instance.Remove(Name);
    }
}
