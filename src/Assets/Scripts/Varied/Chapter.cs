/*
 * Describes one area as a slice of the game-wide level sequence and progress marker list, located
 * by start indices and counts into lists held by Game.Instance. The constructor sets the level
 * range and reports where the next chapter's levels begin, while StartMarkerIndex and MarkerCount
 * stay zero unless assigned afterwards. Levels and Markers take a fresh range on each read, the
 * lookups scan markers by id, and PrintChapterData logs a summary.
 */
using System.Collections.Generic;
using System.Text;

public class Chapter {
    public AreaData Data;
    public int AreaIndex;
    public int MarkerCount;
    public int LevelCount;
    public int StartMarkerIndex;
    public int StartLevelIndex;
    public bool SeenSpecialOffer;
    public Dictionary<long, int> MarkersDict = new Dictionary<long, int>();

    // Blank constructor for deserializer
    public Chapter() {
        // Data starts as an empty AreaData so it is non-null before the deserializer fills the
        // fields.
        Data = new AreaData();
    }

    // Create a chapter
    public Chapter(int order, AreaData data, int startLevel, out int lastLevel) {
        Data = data;
        AreaIndex = order;
        StartLevelIndex = startLevel;
        LevelCount = data.LevelCount;
        // lastLevel is the exclusive end of this chapter's range: startLevel 10 with 5 levels
        // gives 15, the first index of the next chapter.
        lastLevel = startLevel + data.LevelCount;
    }
    
    // Convenience to get all the levels for this chapter
    public List<long> Levels => Game.Instance.LevelSequence.GetRange(StartLevelIndex, Data.LevelCount);
    
    // Convenience to get all the markers for this chapter
    public List<ProgressPoint> Markers => Game.Instance.Progress.Markers.GetRange(StartMarkerIndex, MarkerCount);

    // Convenience to see if this chapter contains a level
    public bool ContainsId(long levelId) {
        // Only marker ids are checked, so a level in Levels that has no marker in this chapter
        // returns false.
        for (int i = 0; i < Markers.Count; i++) {
            if (Markers[i].Id == levelId) {
                return true;
            }
        }
        return false;
    }

    // Convenience to get a marker from this Chapter for a level
    public ProgressPoint GetMarkerForId(long levelId) {
        for (int i = 0; i < Markers.Count; i++) {
            if (Markers[i].Id == levelId) {
                return Markers[i];
            }
        }
        // Null when no marker in the range has that id.
        return null;
    }

    public void PrintChapterData() {
        StringBuilder sb = new StringBuilder("CHAPTER: " + Data.Name + " DETAILS\n");
        for (var i = 0; i < Markers.Count; i++) {
            // Level markers
            if (Markers[i].Type == MapMarkerType.Level) {
                sb.Append(
                    "     - " + Markers[i].Type + ": " + Markers[i].Id + " (" + Markers[i].Mode + ") - Pie:" +
                    Markers[i].Pie + " Slice:" + Markers[i].Slice + " - Theme: " + Markers[i].Theme + " (" +
                    (Markers[i].Complete ? "Complete" : "Incomplete") + " ("
                    + (Markers[i].Locked ? "Locked" : "Unlocked") + ")\n");
            }
            else if (Markers[i].Type == MapMarkerType.Portal) {
                sb.Append("     - " + Markers[i].Type + ": " + Markers[i].Id);
                if (Markers[i].Goal) {
                    sb.Append(" - GAME END\n");
                }
                else {
                    // Id parity picks the target: an even id points back a chapter, an odd id
                    // forward, so id 4 in chapter 3 prints Chapter 2.
                    sb.Append(" - To: Chapter " + (Markers[i].Id % 2 == 0 ? Markers[i].Chapter - 1 : Markers[i].Chapter + 1) + "\n");
                }
            }
            else {
                // Any other marker type reuses Pie and Slice as group and pack.
                sb.Append("     - " + Markers[i].Type + ": " + Markers[i].Id + " - Group: " + Markers[i].Pie + " Pack: " +
                          Markers[i].Slice + "Theme: " + Markers[i].Theme + " (" +
                          (Markers[i].Complete ? "Complete" : "Incomplete") + ", "
                          + (Markers[i].Goal ? "Goal" : "Normal") + ", " + (Markers[i].Locked ? "Locked" : "Unlocked") +
                          ")\n");
            }
        }

        sb.Append("------------------------------------");
        Logger.Log(sb.ToString(), 1, LogTag.Progress);
    }
    
}
