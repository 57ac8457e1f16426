/*
 * Holds a colour tile's drop settings for the board settings dialog. Each property setter stores
 * the value and then asks UIBindings to refresh the objects named after that property, so the
 * dialog shows the change at once. ToggleActive flips Active through its setter.
 */
using UnityEngine;

// A colour tile's drop settings in the board settings dialog.
public class GameTileSettingsController : DialogController
{
    public GameTileType TileType { get; set; }

    private Sprite mTileSprite;
    public Sprite TileSprite
    {
        get { return mTileSprite; }
        set { mTileSprite = value; UIBindings.Instance.Refresh("TileSprite"); }
    }

    private int mWeight;
    public int Weight
    {
        get { return mWeight; }
        set { mWeight = value; UIBindings.Instance.Refresh("Weight"); }
    }

    private int mInterval;
    public int Interval
    {
        get { return mInterval; }
        set { mInterval = value; UIBindings.Instance.Refresh("Interval"); }
    }

    private bool mActive;
    public bool Active
    {
        get { return mActive; }
        set { mActive = value; UIBindings.Instance.Refresh("Active"); }
    }

    public void ToggleActive()
    {
        Active = !Active;
    }
}
