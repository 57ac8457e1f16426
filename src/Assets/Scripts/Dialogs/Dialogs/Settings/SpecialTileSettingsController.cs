/*
 * Holds a special tile's drop settings for the board settings and objectives dialogs. Each setter
 * stores the value and then refreshes, by property name, every shown dialog or module that has a
 * property of that name. Each of those re-reads its own value, so other open tile dialogs sharing
 * names such as Active or Weight are redrawn too. The two toggle methods go through the setters so
 * the bound objects follow.
 */
using UnityEngine;

// A special tile's drop settings in the board settings and objectives dialogs.
public class SpecialTileSettingsController : DialogController
{
    public GameTileType TileType { get; set; }

    private Sprite mTileSprite;
    public Sprite TileSprite
    {
        get { return mTileSprite; }
        set { mTileSprite = value; UIBindings.Instance.Refresh("TileSprite"); }
    }

    private bool mActive;
    public bool Active
    {
        get { return mActive; }
        // A bool is applied as the active state of every object named Active, so the setter shows
        // or hides those objects.
        set { mActive = value; UIBindings.Instance.Refresh("Active"); }
    }

    private int mMax;
    public int Max
    {
        get { return mMax; }
        // Values are stored as given, with no clamping. A negative count stays negative.
        set { mMax = value; UIBindings.Instance.Refresh("Max"); }
    }

    private int mMaxAtOnce;
    public int MaxAtOnce
    {
        get { return mMaxAtOnce; }
        set { mMaxAtOnce = value; UIBindings.Instance.Refresh("MaxAtOnce"); }
    }

    private int mWeight;
    public int Weight
    {
        get { return mWeight; }
        set { mWeight = value; UIBindings.Instance.Refresh("Weight"); }
    }

    private int mGrossMovesInterval;
    public int GrossMovesInterval
    {
        get { return mGrossMovesInterval; }
        set { mGrossMovesInterval = value; UIBindings.Instance.Refresh("GrossMovesInterval"); }
    }

    private int mGrossTilesInterval;
    public int GrossTilesInterval
    {
        get { return mGrossTilesInterval; }
        set { mGrossTilesInterval = value; UIBindings.Instance.Refresh("GrossTilesInterval"); }
    }

    private int mNetMovesInterval;
    public int NetMovesInterval
    {
        get { return mNetMovesInterval; }
        set { mNetMovesInterval = value; UIBindings.Instance.Refresh("NetMovesInterval"); }
    }

    private int mNetTilesInterval;
    public int NetTilesInterval
    {
        get { return mNetTilesInterval; }
        set { mNetTilesInterval = value; UIBindings.Instance.Refresh("NetTilesInterval"); }
    }

    private bool mObjectiveStopDrop;
    public bool ObjectiveStopDrop
    {
        get { return mObjectiveStopDrop; }
        set { mObjectiveStopDrop = value; UIBindings.Instance.Refresh("ObjectiveStopDrop"); }
    }

    public void ToggleActive()
    {
        // Going through the setter, not the field, is what triggers the refresh.
        Active = !Active;
    }

    public void ToggleObjectiveStopDrop()
    {
        ObjectiveStopDrop = !ObjectiveStopDrop;
    }
}
