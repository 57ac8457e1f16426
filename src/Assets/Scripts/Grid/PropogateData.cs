using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Stores all data needed to propogate in any direction,
/// including the path it's taking as Directions (points it occupies).
/// </summary>
public class PropogateData {
    public Dispenser Spawn;
    public Direction StartDirection;
    public int Index;
    public GameTileType TileType;
    public int PropoStepStart;
    public GameTile Tile;
    public List<Direction> PropoPath = new List<Direction>();
    public bool UsePayloadSettings;

    // Propogating from an empty
    public PropogateData(Direction fromDir, Direction toDir) {
        Spawn = null;
        Tile = Globals.Grid.GetGameTileAt(fromDir);
        StartDirection = fromDir;
        // StartDirection holds the source, so the path begins at the first target only.
        PropoPath.Add(toDir);
    }

    // From a Dispenser
    public PropogateData(Dispenser dispenser) {
        // The path starts empty here, and Tile and Index stay unset until the path is filled or
        // RemoveLast runs.
        Spawn = dispenser;
        StartDirection = dispenser.CreationPos;

        // Handle Payload settings
        if (dispenser.Tally()) {
            UsePayloadSettings = true;
            TileType = dispenser.TileType;
        }
        else {
            TileType = GameTileType.None;
        }
    }

    // Convenience to remove the last thing in the list,
    // Save its index in case we need it for the tileFall.
    public void RemoveLast() {
        // Index must be read before the removal. On an empty path the indexer throws.
        Index = Globals.Grid.GetIndexAt(PropoPath[PropoPath.Count - 1], false);
        PropoPath.RemoveAt(PropoPath.Count - 1);
    }
}
