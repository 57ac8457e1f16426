/*
 * Builds a vertically scrolling chapter map inside ScrollContent by spawning modules through
 * DialogManager. It adds background panels, one chapter segment and one road chunk per chapter up
 * to Game.Instance.LastChapter, and progress markers placed along the road. FillContent runs from
 * Initialize and must finish first, because marker, friend and player positions all come from
 * mRoadChunks, which DrawRoad fills. DrawFriends is called from elsewhere; it spawns friend tags
 * only once per initialization, then PlacePlayer places the player marker, scrolls to it and fills
 * the road up to that point. The portal methods share mChapterSegs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MP_MapController : DialogController
{
    public GameObject ScrollContent;
    public ScrollRect ScrollView;

    /// <summary>
    /// Holds one road chunk per chapter, with the list index equal to the chapter index. The fully
    /// filled chunk placed below the start is not stored here. PathPosition and FillRoad index into
    /// this list, so they need DrawRoad to have run.
    /// </summary>
    private List<RoadController> mRoadChunks = new List<RoadController>();
    /// <summary>
    /// Chapter segments in chapter order. DrawPortals and DestroyPortals walk this list, and
    /// Terminate destroys portals through it.
    /// </summary>
    private List<MAP_ChapterSegmentController> mChapterSegs = new List<MAP_ChapterSegmentController>();

    /// <summary>
    /// Keeps DrawFriends to a single pass, which also means PlacePlayer runs only once; Initialize
    /// resets it.
    /// </summary>
    private bool mFriendsLoaded = false;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        mFriendsLoaded = false;
        FillContent();
        return true;
    }

    public override void Terminate()
    {
        DestroyPortals();
        base.Terminate();
    }

    public void FillContent()
    {
        float levelHeight = 210;
        float chapterHeight = 315.6f;
        // Example: 3 pack groups give 210 * 3 * 6 = 3780.
        float totalRectHeight = levelHeight * Game.Instance.Progress.Data.PackGroups.Count * 6;
        float offset = 60;

        // Panels span chapterHeight * LastChapter. Example: LastChapter 7 gives 2209.2, so
        // DrawChapterPanels spawns panels at y 0 and 2000.
        DrawChapterPanels(chapterHeight * Game.Instance.LastChapter);
        DrawChapterSegments(chapterHeight, offset);
        DrawRoad(totalRectHeight);

        DrawProgressMarkers();

        // Content height is one chapterHeight per chapter plus offset. Example: LastChapter 2
        // gives 315.6 * 3 + 60 = 1006.8. PlacePlayer reads this height back to compute the scroll
        // position, so it must be set before DrawFriends runs.
        ScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, chapterHeight * (Game.Instance.LastChapter + 1) + offset);
    }

    private void DrawProgressMarkers()
    {
        for (int i = 0; i <= Game.Instance.LastChapter; i++)
        {
            for (int j = 0; j < Game.Instance.ChapterList[i].Markers.Count; j++)
            {
                // Only Intro and Progress markers get a progress module. Markers of other types
                // are skipped but still count toward the ratio below.
                if (Game.Instance.ChapterList[i].Markers[j].Type == MapMarkerType.Intro || Game.Instance.ChapterList[i].Markers[j].Type == MapMarkerType.Progress)
                {
                    MAP_ProgressPointController progressModuleScript = (MAP_ProgressPointController)DialogManager.Instance.AddModuleOld("MAP_ProgressModule", this, ScrollContent);
                    // Spreads the markers evenly along their chapter's road. Example: with 4
                    // markers the ratios are 0, 0.25, 0.5 and 0.75, so no marker sits at 1.
                    float ratio = ((float)j / (float)(Game.Instance.ChapterList[i].Markers.Count));
                    progressModuleScript.SetPosition(PathPosition(i, ratio));
                    progressModuleScript.SetData(Game.Instance.ChapterList[i].Markers[j].Pie, Game.Instance.ChapterList[i].Markers[j].Slice);
                }
            }
        }
    }

    public void DrawFriends()
    {
        //prevent duplicates
        if (mFriendsLoaded)
            return;

        FacebookFriend[] barebonesFriends = FacebookManager.Instance.FriendsArray;

        List<int> usedIndices = new List<int>();

        for (int i = 0; i < barebonesFriends.Length; ++i)
        {
            if (barebonesFriends[i] != null)
            {
                Texture2D newTexture = new Texture2D(200, 200);
                // A friend with no large picture bytes is skipped before any tag is spawned.
                if (!barebonesFriends[i].ProfileImagesBytes.ContainsKey(PictureSize.large.ToString()))
                    continue;
                newTexture.LoadImage(barebonesFriends[i].ProfileImagesBytes[PictureSize.large.ToString()]);

                if (newTexture != null)
                {
                    //spawn a FriendTagPrefab at the appropriate level in the hierarchy and position, do this for each friend fetched
                    if (barebonesFriends[i].HighLevel - 1 < 0)
                        continue;

                    // HighLevel is 1-based and is converted to an index into LevelSequence. The
                    // first friend seen on a level takes it, and later friends on the same level
                    // are dropped.
                    if (usedIndices.Contains(barebonesFriends[i].HighLevel - 1)) //dont spawn friends on levels taken
                        continue;
                    usedIndices.Add(barebonesFriends[i].HighLevel - 1);

                    MAP_FriendController friendScript = (MAP_FriendController)DialogManager.Instance.AddModuleOld("MAP_FriendModule", this, ScrollContent);
                    if (barebonesFriends[i].HighLevel - 1 < Game.Instance.LevelSequence.Count)
                    {
                        long levelID = Game.Instance.LevelSequence[barebonesFriends[i].HighLevel - 1];
                        // Finds the chapter by calling GetAreaOfMarkerId with the level ID.
                        int chapIndex = Game.Instance.Progress.GetAreaOfMarkerId(levelID);
                        friendScript.SetData(levelID);

                        if (chapIndex < Game.Instance.Progress.Chapters.Count)
                        {
                            int chapOrder = Game.Instance.Progress.Chapters[chapIndex].Markers.IndexOf(Game.Instance.Progress.GetMarkerForLevel(levelID));
                            // Example: the third marker (index 2) in a chapter whose LevelCount is
                            // 10 sits at ratio 0.2 along that chapter's road.
                            friendScript.SetPosition(PathPosition(chapIndex, ((float)chapOrder/(float)Game.Instance.Areas[chapIndex].LevelCount)));

                            // The sprite covers the whole loaded texture, with its pivot at the
                            // center.
                            Sprite sprite = Sprite.Create(newTexture, new Rect(0,0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f));
                            friendScript.FriendPicture.sprite = sprite;
                        }
                    }
                }
            }
        }
        // The flag is set after the loop, so a later call returns early and never places a second
        // player marker.
        mFriendsLoaded = true;
        PlacePlayer();
    }

    public void DrawPortals()
    {
        for (int i = 0; i < mChapterSegs.Count; ++i)
        {
            mChapterSegs[i].MakePortal();
        }
    }

    public void DestroyPortals()
    {
        for (int i = 0; i < mChapterSegs.Count; ++i)
        {
            mChapterSegs[i].DestroyPortal();
        }
    }

    private void DrawChapterPanels(float height)
    {
        // Spawns one panel every 2000 units from 0 while below height. A height of 0 (LastChapter
        // 0) spawns none.
        for (float i = 0; i < height; i += 2000)
        {
            MAP_BackgroundController newChapterPanel = (MAP_BackgroundController)DialogManager.Instance.AddModuleOld("MAP_ChapterModule", this, ScrollContent);
            newChapterPanel.SetPosition(new Vector2(0, i));
            newChapterPanel.SetZDepth();
        }
    }

    private void DrawRoad(float totalRectHeight)
    {
        float offset = 80;
        float roadCenterOffset = 270f;

        // This chunk sits one chunk height below the first chapter and is filled completely. It is
        // not added to mRoadChunks.
        RoadController newChunk = (RoadController)DialogManager.Instance.AddModuleOld("RoadChunk", this, ScrollContent);
        newChunk.SetPosition(new Vector2(roadCenterOffset, offset - newChunk.Height));

        newChunk.FillRoad(1.0f);

        // For each chapter, the shadow is spawned before its chunk, at the same offset. Chunks are
        // stacked using mRoadChunks[0].Height, so every chunk is taken to be that height.
        for (int i = 0; i < Game.Instance.LastChapter + 1; i++)
        {
            RoadController newShadow = (RoadController)DialogManager.Instance.AddModuleOld("RoadShadow", this, ScrollContent);
            newShadow.SetPosition(new Vector2(roadCenterOffset, offset));

            mRoadChunks.Add((RoadController)DialogManager.Instance.AddModuleOld("RoadChunk", this, ScrollContent));
            mRoadChunks[mRoadChunks.Count - 1].SetPosition(new Vector2(roadCenterOffset, offset));
            // Chunks start empty; PlacePlayer fills them later through FillRoad.
            mRoadChunks[mRoadChunks.Count - 1].FillRoad(0f);


            mRoadChunks[mRoadChunks.Count - 1].PlaceMarkers(i);

            offset += mRoadChunks[0].Height;
        }
    }

    /// <summary>
    /// Fills every chapter before currentChapter completely and fills currentChapter partially.
    /// Later chapters keep the 0 fill set by DrawRoad. currentChapter must be less than
    /// mRoadChunks.Count.
    /// </summary>
    private void FillRoad(int currentChapter, float percentThrough)
    {
        for (int i = 0; i < currentChapter; i++)
        {
            mRoadChunks[i].FillRoad(1.0f);
        }
        mRoadChunks[currentChapter].FillRoad(percentThrough);
    }

    private void DrawChapterSegments(float modHt, float offset)
    {
        // Clearing keeps the portal methods from reaching segments spawned by an earlier draw.
        mChapterSegs.Clear();
        for (int i = 0; i <= Game.Instance.LastChapter; i++)
        {
            MAP_ChapterSegmentController chapterSegScript = (MAP_ChapterSegmentController)DialogManager.Instance.AddModuleOld("MAP_ChapterSegment", this, ScrollContent);
            mChapterSegs.Add(chapterSegScript);
            chapterSegScript.SetData(i);
            // Example: chapter 2 with modHt 315.6 and offset 60 sits at y 691.2.
            chapterSegScript.SetPosition(new Vector2(0, (i * modHt) + offset));
        }
    }

    //Needed for adding in the badge signs in chapters
    private void DrawBadgeSegments(float modHt)
    {
        float offset = 60;

        for (int i = 0; i < Game.Instance.Progress.Data.PackGroups.Count; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                MAP_BadgeController badgeScript = (MAP_BadgeController)DialogManager.Instance.AddModuleOld("MAP_BadgeModule", this, ScrollContent);
                badgeScript.SetData(i, j);
                // Places six badges per pack group in sequence. Example: group 1, badge 2 is slot
                // 8, so y = 8 * modHt + 60.
                badgeScript.SetPosition(new Vector2(0, (6 * i + j) * modHt + offset));
            }
        }
    }
    
    private void PlacePlayer()
    {
        long currentLevel = Game.Instance.Progress.CurrentActiveLevel;

        int chap = Game.Instance.Progress.GetAreaOfMarkerId(currentLevel);
        // IndexOf returns -1 if the marker is not in the chapter's list, which would make
        // markerRatio negative.
        int markerIndex = Game.Instance.Progress.Chapters[chap].Markers.IndexOf(Game.Instance.Progress.GetMarkerForLevel(currentLevel));
        float markerRatio = (float)markerIndex / (float)Game.Instance.Progress.Chapters[chap].Markers.Count;

        MAP_PlayerController pMarker = (MAP_PlayerController)DialogManager.Instance.AddModuleOld("MAP_PlayerModule", this, ScrollContent);

        pMarker.SetPicture();
        pMarker.SetPosition(PathPosition(chap, markerRatio));

        RectTransform scrollRect = ScrollContent.GetComponent<RectTransform>();

        //percent the screen must go down to center the player
        float scrollHeight = scrollRect.sizeDelta.y;
        float visibleHeight = 1136;
        // This value is a distance in content units, not a percentage. Example: scrollHeight
        // 1006.8, chap 1, markerRatio 0.5 and LastChapter 2 give 1006.8 * 1.5 / 3 = 503.4.
        float percentThroughRoad = (scrollHeight * (chap + markerRatio)) / (Game.Instance.LastChapter + 1);

        // Clamps to the bottom (0) within half of visibleHeight (568) of the start, and to the top
        // (1) within 568 of the end; between these it maps linearly. Example: scrollHeight 3000
        // and distance 1500 give (1500 - 568) / (3000 - 1136) = 0.5.
        if (percentThroughRoad < visibleHeight / 2)
            ScrollView.verticalNormalizedPosition = 0.0f;
        else if (percentThroughRoad > (scrollHeight - visibleHeight / 2))
            ScrollView.verticalNormalizedPosition = 1.0f;
        else
            ScrollView.verticalNormalizedPosition = (percentThroughRoad - visibleHeight / 2) / (scrollHeight - visibleHeight);

        // Fills the road up to the player's position in its chapter.
        FillRoad(chap, markerRatio);
    }

    /// <summary>
    /// Walks whole chunks while the remaining distance exceeds one chunk height; an exact multiple
    /// stays in the lower chunk at percentUp 1. Example: chunk height 500 and distance 1200 give
    /// chunkIndex 2, an offset of 1000 and percentUp 0.4. The result is shifted by the first
    /// chunk's anchoredPosition.
    /// </summary>
    private Vector2 PathPosition(float distanceUp)
    {
        int chunkIndex = 0;
        float farthestChunkHeight = 0.0f;
        float chunkHeight = mRoadChunks[0].Height;

        while (distanceUp - chunkHeight > 0)
        {
            distanceUp -= chunkHeight;
            farthestChunkHeight += chunkHeight;
            ++chunkIndex;
        }

        float percentUp = distanceUp / chunkHeight;
        Vector2 pos = mRoadChunks[chunkIndex].RoadPosition(percentUp);
        return new Vector2(pos.x, pos.y + farthestChunkHeight) + mRoadChunks[0].GetComponent<RectTransform>().anchoredPosition;
    }

    /// <summary>
    /// Uses the first chunk's road curve for every chapter, raised by chunkHeight * chapterIndex.
    /// Example: chunk height 500 and chapter 2 add 1000 to y.
    /// </summary>
    private Vector2 PathPosition(int chapterIndex, float percentThrough)
    {
        float farthestChunkHeight = 0.0f;
        float chunkHeight = mRoadChunks[0].Height;

        farthestChunkHeight += chunkHeight * chapterIndex;

        Vector2 pos = mRoadChunks[0].RoadPosition(percentThrough);

        return new Vector2(pos.x, pos.y + farthestChunkHeight) + mRoadChunks[0].GetComponent<RectTransform>().anchoredPosition;
    }

    /// <summary>
    /// Same whole-chunk walk as PathPosition(float), filling each passed chunk completely and the
    /// final chunk partially.
    /// </summary>
    private void FillRoad(float distanceUp)
    {
        int chunkIndex = 0;
        float chunkHeight = mRoadChunks[0].Height;
        while (distanceUp - chunkHeight > 0)
        {
            distanceUp -= chunkHeight;
            mRoadChunks[chunkIndex].FillRoad(1.0f);
            ++chunkIndex;
        }

        float percentUp = distanceUp / chunkHeight;
        mRoadChunks[chunkIndex].FillRoad(percentUp);
    }

    public override void Enter()
    {
        // Entered is called right after base.Enter, so there is no enter transition.
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }
}
