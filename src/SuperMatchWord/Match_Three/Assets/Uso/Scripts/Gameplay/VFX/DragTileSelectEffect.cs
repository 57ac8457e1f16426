/*
 * Draws a water trail along a dragged path of grid tiles, plus markers under the pointer.
 * Initialize loads the prefabs for this component the first time it runs, then places a start
 * marker, a pointer-following marker and a start water piece on the first tile. UpdateEffects
 * extends the trail by one tile, UnSelect pulls a tile back out, UpdateTouch moves the follow
 * marker, and Cancel or Terminate tear everything down. Three parallel lists hold a tile index,
 * its water object and a direction at the same position, and every step edits them together so
 * they stay aligned.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragTileSelectEffect : MonoBehaviour 
{

    private enum DirectionType : int
    {
        UP,
        DOWN,
        LEFT,
        RIGHT
    };

    /// <summary>
    /// Each member except COUNT is also the suffix of a prefab id "FX_Waterfall_&lt;name&gt;" in
    /// LoadWaterEffects, so renaming a member changes which prefab is loaded; COUNT bounds that
    /// loading loop.
    /// </summary>
    public enum WaterEffectType : int
    {
        START_UP = 0,
        START_DOWN,
        START_RIGHT,
        START_LEFT,
        END_UP,
        END_DOWN,
        END_LEFT,
        END_RIGHT,
        CONNECT_VERT_UP,
        CONNECT_VERT_DOWN,
        CONNECT_HOR_RIGHT,
        CONNECT_HOR_LEFT,
        CONNECT_LEFTDOWN,
        CONNECT_LEFTUP,
        CONNECT_RIGHTUP,
        CONNECT_RIGHTDOWN,
        CONNECT_DOWNLEFT,
        CONNECT_DOWNRIGHT,
        CONNECT_UPRIGHT,
        CONNECT_UPLEFT,
        COUNT
    };

    /// <summary>
    /// Prefab templates keyed by piece type; pieces are cloned from these with Instantiate. Types
    /// whose prefab failed to load are absent, so a later indexer lookup for them throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<WaterEffectType, GameObject> mWaterEffects;

    /// <summary>
    /// Templates for the two pointer markers, keyed "StartTouch" and "FollowTouch".
    /// </summary>
    private Dictionary<string, GameObject> mWaterEffectsTouch;

    /// <summary>
    /// Live water pieces, one per selected tile. Once the path has two or more tiles, the first is
    /// a start piece, the last is an end cap and those in between are connectors.
    /// </summary>
    private List<GameObject> mWaterObjects;

    /// <summary>
    /// Live pointer markers. Index 0 is the start marker and index 1 is the follow marker;
    /// UpdateTouch and EndFollowEffect address the follow marker by that position.
    /// </summary>
    private List<GameObject> mTouchObjects;

    /// <summary>
    /// Selected tile indices in drag order, parallel to mWaterObjects and mDirections.
    /// </summary>
    private List<int> mTileIndices;
    /// <summary>
    /// Holds the direction of the move into each tile, except that UpdateEffects overwrites the
    /// entry of the tile it leaves with the outgoing direction.
    /// </summary>
    private List<DirectionType> mDirections;
    private int mIndex;

    /// <summary>
    /// Set by Initialize and cleared by Cancel; UpdateTouch only moves the follow marker while it
    /// is true.
    /// </summary>
    private bool mTouchStart;

    public int Index { get { return mIndex; } }

    void Start () 
    {
        
    }

    /// <summary>
    /// Starts a new selection at the given tile. It resets all four lists, so any pieces from an
    /// earlier selection are no longer tracked by this component.
    /// </summary>
    public void Initialize(int index)
    {
       // The prefab maps are filled only on the first call; later calls reuse them.
       if (mWaterEffects == null) {

            LoadWaterEffects();
            LoadWaterEffectsTouch();
        }

        mWaterObjects = new List<GameObject>();
        mTouchObjects = new List<GameObject>();
        mTileIndices = new List<int>();
        mDirections = new List<DirectionType>();
        mIndex = index;

        Vector3 pos = Globals.Grid.GetPositionOf(index);

        GameObject touchStartObject = Instantiate(mWaterEffectsTouch["StartTouch"]);

        touchStartObject.name = "StartTouch";
        touchStartObject.transform.SetParent(transform);
        touchStartObject.transform.position = pos;

        mTouchObjects.Add(touchStartObject);

        GameObject touchFollowObject = Instantiate(mWaterEffectsTouch["FollowTouch"]);
        touchFollowObject.name = "FollowTouch";
        touchFollowObject.transform.SetParent(transform);
        // The pointer's screen position is converted through the "Game" camera, and z is forced to
        // 0 so the marker sits in the 2D plane.
        Vector3 posWorld = CameraManager.Instance.GetCamera("Game").ScreenToWorldPoint(InputManager.Instance.InputPosition);
        posWorld.z = 0.0f;

        touchFollowObject.transform.position = posWorld;
        touchFollowObject.SetActive(true);

        mTouchObjects.Add(touchFollowObject);

        // START_DOWN serves as a placeholder for a one-tile path; the first UpdateEffects call
        // replaces it with a start piece that faces the first move.
        GameObject prefab = mWaterEffects[WaterEffectType.START_DOWN];
        prefab = Instantiate(prefab);
        prefab.name = "StartWater";
        prefab.transform.SetParent(transform);
        prefab.transform.position = pos;
        prefab.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

        mDirections.Add(DirectionType.DOWN);
        mTileIndices.Add(index);
        mWaterObjects.Add(prefab);
        mTouchStart = true;
    }

    /// <summary>
    /// Removes one tile from the path. Indices not in the path are ignored. The piece removed is
    /// the one at the same list position as the tile.
    /// </summary>
    public void UnSelect (int i_index)
    {
        if (!mTileIndices.Contains(i_index)) {
            return;
        }

        int index = mTileIndices.IndexOf(i_index);
        mTileIndices.Remove(i_index);

        GameObject prefab = mWaterObjects[index];
        mWaterObjects.Remove(prefab);
        Destroy(prefab);
        string s = "Old Dir: -- ";
        for (int i = 0; i < mDirections.Count; ++i) {
            s += mDirections[i].ToString() + " - ";
        }
        Logger.Log(s);
        mDirections.RemoveAt(index);

        // When more than one piece remains, the last piece is replaced by an end cap that faces
        // the move between the last two tiles. Example: path 10,11,12 losing 12 leaves 10,11; the
        // piece at 11 becomes END_RIGHT because 11 is 10 plus 1.
        if (mWaterObjects.Count > 1) {
            prefab = mWaterObjects[mWaterObjects.Count - 1];
            Destroy(prefab);

            DirectionType prevDir = DirectionToNewTile(mTileIndices[mTileIndices.Count-2], mTileIndices[mTileIndices.Count - 1]);
            mDirections[mDirections.Count - 1] = prevDir;

            prefab = GetEndPrefabFromDireciton(prevDir);
            prefab = Instantiate(prefab);
            prefab.name = "EndWater";
            prefab.transform.SetParent(transform);
            prefab.transform.position = Globals.Grid.GetPositionOf(mTileIndices[mTileIndices.Count - 1]);
            prefab.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            mWaterObjects[mWaterObjects.Count - 1] = prefab;
        }
        s = "New Dir: -- ";
        for (int i = 0; i < mDirections.Count; ++i) {
            s += mDirections[i].ToString() + " - ";
        }
        Logger.Log(s);
    }

    /// <summary>
    /// Extends the path to tile i_index. It replaces the piece on the current last tile with a
    /// start piece or a connector, then appends an end cap on the new tile.
    /// </summary>
    public void UpdateEffects(int i_index)
    {
        GameObject prefab = mWaterObjects[mWaterObjects.Count - 1];
        Destroy(prefab);
        prefab = null;
        int lastIndex = mTileIndices[mTileIndices.Count - 1];

        DirectionType dir = DirectionType.DOWN;
        // With one piece, the path is only the start tile, so that tile gets a start piece that
        // faces the move.
        if (mWaterObjects.Count == 1) {

            dir = DirectionToNewTile(lastIndex, i_index);
            prefab = GetStartPrefabFromDireciton(dir);
            prefab = Instantiate(prefab);
            prefab.name = "StartWater";
        }
        else {
            // Example: dragging 10, then 11, then 12 gives RIGHT twice, so tile 11 gets
            // CONNECT_HOR_RIGHT and tile 12 an END_RIGHT cap.
            dir = DirectionToNewTile(lastIndex, i_index);
            prefab = GetPrefabFromDireciton(dir);
            // A reversal such as UP right after DOWN has no connector, so the whole selection is
            // cancelled.
            if (prefab == null) {
                Cancel();
                return;
            }
            prefab = Instantiate(prefab);
            prefab.name = "Water_" + lastIndex;
        }
        prefab.transform.SetParent(transform);
        prefab.transform.position = Globals.Grid.GetPositionOf(lastIndex);
        prefab.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        mWaterObjects[mWaterObjects.Count - 1] = prefab;

        // This overwrite must come after GetPrefabFromDireciton, which reads the old value (the
        // move into lastIndex) to choose the connector.
        mDirections[mDirections.Count - 1] = dir;

        GameObject prefabEnd = GetEndPrefabFromDireciton(dir);
        prefabEnd = Instantiate(prefabEnd);
        prefabEnd.name = "EndWater";
        prefabEnd.transform.SetParent(transform);
        prefabEnd.transform.position = Globals.Grid.GetPositionOf(i_index);
        prefabEnd.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        mWaterObjects.Add(prefabEnd);

        mTileIndices.Add(i_index);
        mDirections.Add(dir);
    }

    public void UpdateTouch(Vector2 delta)
    {
        // The Count check stops working once EndFollowEffect has removed the follow marker.
        if (mTouchStart && mTouchObjects.Count > 1) {
            Vector3 posWorld = CameraManager.Instance.GetCamera("Game").ScreenToWorldPoint(InputManager.Instance.InputPosition);
            posWorld.z = 0.0f;
            mTouchObjects[1].transform.position = posWorld;

        }
    }

    public void EndFollowEffect()
    {
        // After the removal, only the start marker remains, so UpdateTouch no longer moves
        // anything.
        if (mTouchObjects.Count > 1) {
            GameObject prefab = mTouchObjects[1];
            mTouchObjects.Remove(prefab);
            Destroy(prefab);
        }
    }

    /// <summary>
    /// Destroys every water piece and marker and empties all lists; clearing mTouchStart stops
    /// pointer tracking.
    /// </summary>
    public void Cancel()
    {
        mTouchStart = false;
        for (int i = 0; i < mWaterObjects.Count; ++i) {
            Destroy(mWaterObjects[i]);
        }
        mWaterObjects.Clear();
        mDirections.Clear();
        mTileIndices.Clear();

        for (int i = 0; i < mTouchObjects.Count; i++) {
            Destroy(mTouchObjects[i]);

        }
        mTouchObjects.Clear();
    }

    /// <summary>
    /// Destroys the whole effect object after a 0.5-second delay scheduled through Wait.For.
    /// </summary>
    public void Terminate()
    {
        Wait.For(0.5f, () => {
            Destroy(gameObject);
        });
    }

    public void End()
    {
    }

    /// <summary>
    /// Chooses a connector from the new move direction and the last stored direction. The 12
    /// straight or turning pairs map to CONNECT pieces; the 4 reversals match no case and return
    /// null.
    /// </summary>
    private GameObject GetPrefabFromDireciton(DirectionType i_dir)
    {
        GameObject prefab = null;
        DirectionType lastDirection = mDirections[mDirections.Count - 1];
        switch (i_dir) {
            case DirectionType.UP:
                switch (lastDirection) {
                    case DirectionType.UP:
                        prefab = mWaterEffects[WaterEffectType.CONNECT_VERT_UP];
                        break;
                    case DirectionType.LEFT:
                        prefab = mWaterEffects[WaterEffectType.CONNECT_LEFTUP];
                        break;
                    case DirectionType.RIGHT:
                        prefab = mWaterEffects[WaterEffectType.CONNECT_RIGHTUP];
                        break;
                }
                return prefab;
            case DirectionType.DOWN:
                switch (lastDirection) {
                    case DirectionType.DOWN:
                        prefab = mWaterEffects[WaterEffectType.CONNECT_VERT_DOWN];
                        break;
                    case DirectionType.LEFT:
                        prefab = mWaterEffects[WaterEffectType.CONNECT_LEFTDOWN];
                        break;
                    case DirectionType.RIGHT:
                        prefab = mWaterEffects[WaterEffectType.CONNECT_RIGHTDOWN];
                        break;
                }
                return prefab;
            case DirectionType.LEFT:
                switch (lastDirection) {
                    case DirectionType.UP:
                        prefab = mWaterEffects[WaterEffectType.CONNECT_UPLEFT];
                        break;
                    case DirectionType.DOWN:
                        prefab = mWaterEffects[WaterEffectType.CONNECT_DOWNLEFT];
                        break;
                    case DirectionType.LEFT:
                        prefab = mWaterEffects[WaterEffectType.CONNECT_HOR_LEFT];
                        break;
                }
                return prefab;
            case DirectionType.RIGHT:
                switch (lastDirection) {
                    case DirectionType.UP:
                        prefab = mWaterEffects[WaterEffectType.CONNECT_UPRIGHT];
                        break;
                    case DirectionType.DOWN:
                        prefab = mWaterEffects[WaterEffectType.CONNECT_DOWNRIGHT];
                        break;
                    case DirectionType.RIGHT:
                        prefab = mWaterEffects[WaterEffectType.CONNECT_HOR_RIGHT];
                        break;
                }
                return prefab;
        }

        return prefab;
    }

    /// <summary>
    /// Maps a move direction to the end cap facing the same way.
    /// </summary>
    private GameObject GetEndPrefabFromDireciton(DirectionType i_dir)
    {
        GameObject prefab = null;
        switch (i_dir) {
            case DirectionType.UP:
                prefab = mWaterEffects[WaterEffectType.END_UP];
                return prefab;
            case DirectionType.DOWN:
                prefab = mWaterEffects[WaterEffectType.END_DOWN];
                return prefab;
            case DirectionType.LEFT:
                prefab = mWaterEffects[WaterEffectType.END_LEFT];
                return prefab;
            case DirectionType.RIGHT:
                prefab = mWaterEffects[WaterEffectType.END_RIGHT];
                return prefab;
        }

        return prefab;
    }

    /// <summary>
    /// Maps a move direction to the start piece facing the same way.
    /// </summary>
    private GameObject GetStartPrefabFromDireciton(DirectionType i_dir)
    {
        GameObject prefab = null;
        switch (i_dir) {
            case DirectionType.UP:
                prefab = mWaterEffects[WaterEffectType.START_UP];
                return prefab;
            case DirectionType.DOWN:
                prefab = mWaterEffects[WaterEffectType.START_DOWN];
                return prefab;
            case DirectionType.LEFT:
                prefab = mWaterEffects[WaterEffectType.START_LEFT];
                return prefab;
            case DirectionType.RIGHT:
                prefab = mWaterEffects[WaterEffectType.START_RIGHT];
                return prefab;
        }

        return prefab;
    }

    /// <summary>
    /// Infers the move from the index difference alone. A difference of exactly 1 is horizontal and
    /// any other difference is vertical. Example: from 12, tile 11 gives LEFT, tile 5 gives UP and
    /// tile 19 gives DOWN.
    /// </summary>
    DirectionType DirectionToNewTile(int i_Lastindex, int i_newIndex)
    {
        if (i_newIndex < i_Lastindex) {
            if (i_Lastindex - i_newIndex == 1) {
                return DirectionType.LEFT;
            }
            return DirectionType.UP;
        }
        else {
            if (i_newIndex - i_Lastindex == 1) {
                return DirectionType.RIGHT;
            }
            return DirectionType.DOWN;
        }
    }

    /// <summary>
    /// Looks up one prefab per WaterEffectType before COUNT; a missing one is logged and skipped.
    /// </summary>
    private void LoadWaterEffects()
    {

        if (mWaterEffects == null) {
            mWaterEffects = new Dictionary<WaterEffectType, GameObject>(20);
        }

        for (int i = 0; i < (int)WaterEffectType.COUNT; ++i) {
            string id = "FX_Waterfall_" + ((WaterEffectType)i).ToString();
            GameObject prefab = ResourceManager.Instance.GetPrefab(id);

            if (prefab == null) {
                Logger.Log(id + " returned null");
                continue;
            }
            mWaterEffects.Add((WaterEffectType)i, prefab);
        }
    }

    /// <summary>
    /// Loads the two marker prefabs, logging and skipping any that are missing; Initialize then
    /// indexes both keys.
    /// </summary>
    private void LoadWaterEffectsTouch()
    {

        if (mWaterEffectsTouch == null) {
            mWaterEffectsTouch = new Dictionary<string, GameObject>(2);
        }

        GameObject touchStart = ResourceManager.Instance.GetPrefab("FX_Waterfall_StartTouch");
        if (touchStart == null) {
            Logger.Log("Not prefab FX_Waterfall_StartTouch");
        }
        else {
            mWaterEffectsTouch.Add("StartTouch",touchStart);
        }

        GameObject touchFollow = ResourceManager.Instance.GetPrefab("FX_Waterfall_FollowTouch");
        if (touchFollow == null) {
            Logger.Log("Not prefab FX_Waterfall_FollowTouch");
        }
        else {
            mWaterEffectsTouch.Add("FollowTouch", touchFollow);
        }
    }
}
