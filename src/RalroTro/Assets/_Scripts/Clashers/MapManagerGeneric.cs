/*
 * Loads the map prefab for the current map number from Resources and places it under this object's
 * parent. It then hands the player marker and this manager to the Levels component in the scene.
 * Changing the map destroys the old map object and loads the new one. Changing the level only
 * stores the number. ExportData and ImportData have empty bodies, so level and map both start at
 * zero.
 */
using UnityEngine;

/// <summary>
/// Loads a map of a given type + number and pushes that to the level script.
/// </summary>
public class MapManagerGeneric : MonoBehaviour
{
    public GameObject mPlayerPeg;

    private int mCurrentLevel;
    private int mCurrentMap;

    private GameObject mCurrentMapObject;

    public int CurrentLevel { get { return mCurrentLevel; } }
    public int CurrentMap { get { return mCurrentMap; } }

    void Start()
    {
        ImportData();
        PullCurrentMap();
    }

    public void PullCurrentMap()
    {
        CleanupOldMapObject();

        // The path is built from the map number, so map 2 loads "Maps/Section2"; a missing prefab
        // stops here and nothing is created.
        Object mapPrefab = Resources.Load("Maps/Section" + mCurrentMap);

        if (mapPrefab == null)
        {
            Logger.Log("Couldn't find map", 1, LogTag.Default);
            return;
        }

        mCurrentMapObject = Instantiate(mapPrefab) as GameObject;
        // Parented beside this manager rather than under it.
        mCurrentMapObject.transform.parent = transform.parent;

        GameObject levelObject = GameObject.Find("Levels");
        if (levelObject == null)
        {
            Logger.Log("Couldn't Find Levels Object", 1, LogTag.Default);
            return;
        }

        Levels levelScript = levelObject.GetComponent<Levels>();
        if (levelScript != null)
        {
            levelScript.mPlayerPeg = mPlayerPeg;
            // mCurrentLevel indexes levelScript.mLevels directly, so it must lie within that
            // list's range.
            mPlayerPeg.transform.position = levelScript.mLevels[mCurrentLevel].transform.position;
            levelScript.SetMapManager(this);
        }
    }

    public void SetCurrentLevel(int value)
    {
        // Only stores the number; the peg moves only on the next PullCurrentMap.
        mCurrentLevel = value;
        ExportData();
    }

    public void SetCurrentMap(int value)
    {
        mCurrentMap = value;
        ExportData();

        CleanupOldMapObject();
        PullCurrentMap();
    }

    private void CleanupOldMapObject()
    {
        if (mCurrentMapObject != null)
        {
            // Deactivating first hides the map at once, because Unity's Destroy takes effect only
            // at the end of the frame.
            mCurrentMapObject.SetActive(false);
            Destroy(mCurrentMapObject);
        }
    }

    public void ExportData()
    {
    }

    private void ImportData()
    {
    }
}
