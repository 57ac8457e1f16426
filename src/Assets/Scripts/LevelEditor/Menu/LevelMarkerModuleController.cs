/*
 * Fills one marker label with the level its map marker points to, looked up by level number
 * through Game. A number with no level data shows "Empty" and blanks the name and ID.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelMarkerModuleController : MonoBehaviour
{
    public TempLevelMarker MapMarker 
    {
        get ;
        set ;
    }

    public LevelData Data 
    {
        get ;
        set ;
    }

    public Text Title;
    public Text Name;
    public Text ID;

    void Start()
    {
        
    }

    public void Initialize(TempLevelMarker marker)
    {
        MapMarker = marker;
        // Data stays null for a level number with no entry, which selects the Empty branch below.
        Data = Game.Instance.GetLevelDataFromUnorderedList(marker.Level);
        if(Data != null)
        {
            Title.text = "Level " + marker.Level;
            ID.text = Data.ID.ToString();
            Name.text = Data.Name;
        }
        else
        {
            Title.text = "Empty";
            Name.text = string.Empty;
            ID.text = string.Empty;
        }
    }
    
    void Update()
    {
        
    }

    public void ChangeLevel()
    {
        
    }
}
