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
                LevelData level = markers[j].Type == MapMarkerType.Level ? Game.Instance.GetLevelDataByID(markers[j].Id) : null;
                if (level != null)
                {
                    pack.LevelsList.Add(level);
                }
            }
            LevelEditor.Instance.PacksInMemory[i.ToString()] = pack;

            var area = (ChapterAreaModuleController)DialogManager.Instance.AddModuleOld("ChapterAreaModule", this, Content);
            height += area.BuildSection(i, chapter, LevelsPerRow, height) + 80f;
            mAreas.Add(area);
        }

        Content.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, height);
        return true;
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
