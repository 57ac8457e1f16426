/*
 * Puts a label over each level marker of the "TestMap01" scene. Initialize points this canvas at
 * the map manager's camera and then collects the scene's TempLevelMarker components. It sorts them
 * by z, highest first, and builds one LevelMarkerEditorModule per marker just above it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelMarkerEditorController : MonoBehaviour
{
    private Canvas mCanvas;
    private List<LevelMarkerModuleController> mMarkers = new List<LevelMarkerModuleController>();

    public void Initialize()
    {
        mCanvas = gameObject.GetComponent<Canvas>();
        // When no MapManager is found, the method returns before the camera is set and no labels
        // are made.
        MapManager mapManager = SceneManager.Instance.GetParentObject().GetComponentInChildren<MapManager>();
        if (mapManager == null) 
        {
            return;
        }
        Camera cam = mapManager.gameObject.GetComponent<Camera>();
        mCanvas.worldCamera = cam;
        PopulateLevelLabels();
    }

    public void Terminate()
    {
        
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }



    private void PopulateLevelLabels()
    {
        SceneController controller = SceneManager.Instance.GetSceneController("TestMap01");
        TempLevelMarker[] markers = controller.gameObject.GetComponentsInChildren<TempLevelMarker>();
        // With no markers, the method leaves mMarkers untouched and returns.
        if (markers.Length == 0) 
        {
            return;
        }

        // This is an insertion sort into descending z. Starting from [10], a marker at 5 goes
        // after it to give [10,5], one at 7 lands between them to give [10,7,5], and one at 12
        // goes to the front. A marker with equal z goes ahead of the existing one.
        List<TempLevelMarker> orderedMarkers = new List<TempLevelMarker>();

        orderedMarkers.Add(markers[0]);
        for(int i = 1; i < markers.Length; i++)
        {
            for(int ii = 0; ii < orderedMarkers.Count; ii++)
            {
                if(markers[i].gameObject.transform.position.z < orderedMarkers[ii].gameObject.transform.position.z)
                {
                    if(ii == orderedMarkers.Count - 1 || markers[i].gameObject.transform.position.z > orderedMarkers[ii+1].gameObject.transform.position.z)
                    {
                        orderedMarkers.Insert(ii + 1, markers[i]);
                        break;
                    }
                }
                else
                {
                    orderedMarkers.Insert(ii, markers[i]);
                    break;
                }
            }
        }

        // The list is rebuilt from the sorted markers on each call.
        mMarkers.Clear();
        for(int i = 0; i < orderedMarkers.Count; i++)
        {
            // Labels sit 2.5 units above their marker in world space.
            Vector3 pos = orderedMarkers[i].gameObject.transform.position + new Vector3(0, 2.5f, 0);
            mMarkers.Add(CreateLevelEditorMarker(pos, orderedMarkers[i]));
        }
    }

    private LevelMarkerModuleController CreateLevelEditorMarker(Vector3 pos, TempLevelMarker marker)
    {
        GameObject go = ResourceManager.Create("LevelMarkerEditorModule");
        LevelMarkerModuleController ctrl = go.GetComponent<LevelMarkerModuleController>();
        ctrl.Initialize(marker);
        // Parenting with worldPositionStays false does not keep the world position, so the
        // position is assigned after parenting.
        go.transform.SetParent(mCanvas.gameObject.transform, false);
        go.transform.position = pos;

        return ctrl;
    }
        
}
