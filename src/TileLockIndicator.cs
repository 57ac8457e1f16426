using UnityEngine;

/// <summary>
/// Class for handling when tiles show their lock status to the player
/// </summary>
public class TileLockIndicator : MonoBehaviour
{
    /// <summary>
    /// The lock object that is displayed when a lock is activated
    /// </summary>
    public GameObject mLock;
    /// <summary>
    /// A reference to the attached game tile
    /// </summary>
    public GameTile tile;

    void Start()
    {
        tile = gameObject.GetComponent<GameTile>();

        if (tile == null)
        {
            return;
        }

        // The lock object is created only when a GameTile is present on this object.
        mLock = ResourceManager.Create("TileLock");
        // After parenting, the local position and scale are reset, so the lock sits at the tile's
        // origin at unit scale whatever its world placement was.
        mLock.transform.SetParent(tile.gameObject.transform, true);
        mLock.transform.localPosition = Vector3.zero;
        mLock.transform.localScale = Vector3.one;
        mLock.SetActive(false);
    }

    /// <summary>
    /// Controls whether the lock indicator needs to be shown or not
    /// </summary>
    void Update()
    {
        if (tile == null)
        {
            tile = gameObject.GetComponent<GameTile>();
        }

        if (tile == null)
        {
            return;
        }

        // Visibility is set every frame, so either a locked or a trapped tile shows the lock as
        // soon as the state changes.
        if (tile.Locked || tile.Trapped)
        {
            mLock.SetActive(true);
        }
        else
        {
            mLock.SetActive(false);
        }
    }
}
