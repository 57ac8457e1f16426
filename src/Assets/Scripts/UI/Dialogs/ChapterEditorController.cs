/*
 * Builds the chapter editor's scroll content in Initialize. For every chapter it collects the
 * level markers into a LevelsPackData, stored in the level editor's PacksInMemory under the
 * chapter's index as a string. It then adds a ChapterAreaModule that lays out that chapter below
 * the previous ones. Next, every level found in none of the packs goes into a pack keyed "u" with
 * its own area. The summed heights set the size of the content. The buttons either close the
 * dialog or leave it to start a new level.
 */
using System.Collections.Generic;
using UnityEngine;

// The chapter editor: every chapter's levels as rows of thumbnails, each chapter also kept as a level pack in memory.
public class ChapterEditorController : DialogController
{
    public GameObject Content;
    public int LevelsPerRow = 5;
    public float LevelHeight = 100f;
    public float RowPadding = 20f;

    private List<ChapterAreaModuleController> mAreas = new List<ChapterAreaModuleController>();

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        float height = 0f;
        for (int i = 0; i < Game.Instance.ChapterList.Count; ++i)
        {
            Chapter chapter = Game.Instance.ChapterList[i];
            LevelsPackData pack = new LevelsPackData();
            List<ProgressPoint> markers = chapter.Markers;
            for (int j = 0; j < markers.Count; ++j)
            {
                // Markers that aren't levels, and IDs with no level data, are skipped, so the pack
                // holds only real levels, in marker order.
                LevelData level = markers[j].Type == MapMarkerType.Level ? Game.Instance.GetLevelDataByID(markers[j].Id) : null;
                if (level != null)
                {
                    pack.LevelsList.Add(level);
                }
            }
            // Keyed by the chapter's position, replacing any pack already under that key.
            LevelEditor.Instance.PacksInMemory[i.ToString()] = pack;

            var area = (ChapterAreaModuleController)DialogManager.Instance.AddModuleOld("ChapterAreaModule", this, Content);
            area.gameObject.name = "Area" + i;
            // The running height is passed in, then grows by the section's returned height plus an
            // 80-unit gap.
            height += area.BuildSection(i, chapter, LevelsPerRow, height) + 80f;
            mAreas.Add(area);
        }

        // The levels that no chapter places (new ones made in the editor) as a pack of their own.
        LevelEditor.Instance.PacksInMemory.Remove("u");
        LevelsPackData unassigned = new LevelsPackData();
        List<LevelData> levels = Game.Instance.FullLevelsData.LevelsList;
        for (int i = 0; i < levels.Count; ++i)
        {
            if (!IsInAChapter(levels[i].ID))
            {
                unassigned.LevelsList.Add(levels[i]);
            }
        }
        LevelEditor.Instance.PacksInMemory["u"] = unassigned;
        var other = (ChapterAreaModuleController)DialogManager.Instance.AddModuleOld("ChapterAreaModule", this, Content);
        other.gameObject.name = "AreaU";
        height += other.BuildNonSequenceSection("u", unassigned, LevelsPerRow, height) + 80f;
        mAreas.Add(other);

        // The height covers every section and gap, so the scroll view can reach the last area.
        Content.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, height);
        return true;
    }

    private bool IsInAChapter(long id)
    {
        // Scans every pack in memory, not only the chapters built above, so a level in any other
        // pack there also counts as placed.
        foreach (LevelsPackData pack in LevelEditor.Instance.PacksInMemory.Values)
        {
            if (pack != null && pack.GetIndexByID(id) >= 0)
            {
                return true;
            }
        }
        return false;
    }

    // A new level: a blank board of the largest size with the default spawners, opened in the editor menu.
    public void HandleNewLevel()
    {
        DialogManager.Instance.Remove("ChapterEditorDialog");
        Game.Instance.ShowBoardForEditor(null);
        // The defaults go onto the level ShowBoardForEditor just created, so that call must come
        // first.
        Game.Instance.CurrentLevel.Data.SetDefaultSpawners();
        DialogManager.Instance.Show(LevelEditor.kMenuDialog);
    }

    public void HandleClose()
    {
        DialogManager.Instance.Remove("ChapterEditorDialog");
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
}
