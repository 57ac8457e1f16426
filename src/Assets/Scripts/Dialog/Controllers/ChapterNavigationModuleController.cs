/*
 * Drives one chapter tile in the chapter-navigation dialog by setting its placement, rotation,
 * background sprite and an earned/possible star tally published under the "Stars" binding key.
 * SetChapter records the chapter index that SelectChapter later uses to close the dialog, show the
 * map HUD and menu panel, and move to that chapter's map.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterNavigationModuleController : DialogController
{
    public RectTransform Content;
    public Image Background;

    /// <summary>
    /// Placeholder text shown until SetChapter computes a real tally.
    /// </summary>
    private string mStars = "00/00";
    private int ChapterIndex;

    public string Stars
    {
        get
        {
            return mStars;
        }
        set
        {
            mStars = value;
            // Notifies the binding system so bound text updates; writing mStars directly would
            // skip this.
            UIBindings.Instance.Refresh("Stars");
        }
    }

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void SetOrientation(Vector2 pos, float rot)
    {
        RectTransform rect = base.gameObject.GetComponent<RectTransform>();
        rect.anchoredPosition = pos;
        // Only Content is rotated, so the module's own rect keeps its orientation.
        Content.localEulerAngles = new Vector3(0.0f, 0.0f, rot);
    }

    public void SetChapter(int index, string sprite)
    {
        // An index past the end of ChapterList leaves the sprite, stars and ChapterIndex
        // unchanged.
        if (index >= Game.Instance.ChapterList.Count)
        {
            return;
        }

        SaveLoadManager.SaveLoadFile saveLoadFile = SaveLoadManager.Instance.GetSaveLoadFile();
        Background.sprite = ResourceManager.GetSprite(sprite);

        Chapter chap = Game.Instance.ChapterList[index];
        int maxStars = 0;
        int currStars = 0;
        for (int i = 0; i < chap.Markers.Count; ++i)
        {
            ProgressPoint level = chap.Markers[i];

            // Non-level markers add neither earned nor possible stars.
            if (level.Type != MapMarkerType.Level)
                continue;

            {
                LevelSaveData data = SaveUtils.GetLevelSaveData(level.Id);
                int starCount = data.StarCount;
                currStars += starCount;
                // Each level allows 3 stars, so two levels holding 3 and 1 stars give "4/6".
                maxStars += 3;
            }
        }

        ChapterIndex = index;
        Stars = currStars.ToString() + "/" + maxStars.ToString();
    }

    public void SelectChapter()
    {
        DialogManager.Instance.Remove("ChapterNavigationDialog");
        DialogManager.Instance.Show("MapHUD");
        DialogManager.Instance.Show("MenuPanelDialog");
        // Uses the index stored by the last SetChapter call that passed the range check.
        Game.Instance.TransitionToMap(true, ChapterIndex);
    }
}
