using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The portal drawn on a chapter segment of the map menu: the chapter's name in its ring colour.
/// </summary>
public class UIPortalPrefab : MonoBehaviour
{
    public Text ChapterName;
    public Image Ring;

    public void Initialize(int chapter)
    {
        if (chapter < 0 || chapter >= Game.Instance.ChapterList.Count)
        {
            gameObject.SetActive(false);
            return;
        }
        AreaData area = Game.Instance.ChapterList[chapter].Data;
        ChapterName.text = CSVManager.Get("GameText", area.Name, CSVManager.Language).ToUpper();
        if (!string.IsNullOrEmpty(area.HexRingColor))
        {
            Ring.color = Utils.HexToColor(area.HexRingColor);
        }
    }
}
