using UnityEngine;

/// <summary>
/// The level spots of a prototype map section; the map manager puts the player's peg on the current one.
/// </summary>
public class Levels : MonoBehaviour
{
    public GameObject[] mLevels;
    public GameObject mPlayerPeg;

    private MapManagerGeneric mMapManager;

    public void SetMapManager(MapManagerGeneric manager)
    {
        mMapManager = manager;
    }
}
