// Editor options of a dispenser: what it drops, how many at once and how often.
public class DispenserOptionsController : DialogController
{
    private DispenserObstacle mTile;
    private SpawnData mData;

    /// <summary>
    /// UIBindings reads this by reflection. It stays empty until SetTile supplies data.
    /// </summary>
    public string Payload { get { return mData != null ? mData.PayloadType.ToString() : string.Empty; } }

    private int mMaxAtOnce;
    public int MaxAtOnce
    {
        get { return mMaxAtOnce; }
        // Clamped at zero both when loaded and on each decrease.
        set { mMaxAtOnce = value < 0 ? 0 : value; UIBindings.Instance.Refresh("MaxAtOnce"); }
    }

    private int mInterval;
    public int Interval
    {
        get { return mInterval; }
        set { mInterval = value < 0 ? 0 : value; UIBindings.Instance.Refresh("Interval"); }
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

    public void SetTile(ObstacleTile tile, SpawnData data)
    {
        mTile = (DispenserObstacle)tile;
        mData = data;
        // Payload has no setter, so it is refreshed by hand here and after each change.
        UIBindings.Instance.Refresh("Payload");
        MaxAtOnce = data.MaxAtOnce;
        // The dialog's single interval field maps to the data's GrossTileInterval.
        Interval = data.GrossTileInterval;
    }

    public void HandleNextPayload()
    {
        var values = (DispenseType[])System.Enum.GetValues(typeof(DispenseType));
        int index = System.Array.IndexOf(values, mData.PayloadType);
        // Cycles through the enum in declared order and wraps around. With three values, index 2
        // goes to 0. A value not in the list gives IndexOf -1, so the payload moves to the first
        // value.
        mData.PayloadType = values[(index + 1) % values.Length];
        UIBindings.Instance.Refresh("Payload");
    }

    public void HandleIncreaseMax() { MaxAtOnce++; }
    public void HandleDecreaseMax() { MaxAtOnce--; }
    public void HandleIncreaseInterval() { Interval++; }
    public void HandleDecreaseInterval() { Interval--; }

    public void HandleConfirm()
    {
        // Max and interval stay in the dialog until confirm. The payload, however, was already
        // written to mData by HandleNextPayload.
        mData.MaxAtOnce = mMaxAtOnce;
        mData.GrossTileInterval = mInterval;
        mTile.SetEditorSpawnSettings(mData);
        DialogManager.Instance.Remove(Name);
    }
}
