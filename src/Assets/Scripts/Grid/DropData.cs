using System.Linq;

/// <summary>
/// This class stores the data needed to fill empty tiles
/// on the board, either from an empty tile or from a dispenser.
/// </summary>
public class DropData {
    public Dispenser Spawn;
    public Direction Start;
    public Direction End;
    public int Index;
    public GameTileType DropTileType;
    public int FallDist;
    public int DispenseTotal;
    public bool UsePayloadSettings;

    // Initialize from an Empty
    public DropData(int start, int fallDist) {
        Spawn = null;
        Start = Globals.Grid.GetDirectionAt(start);
        Index = Globals.Grid.GetIndexRelativeTo(start, new Direction(0, fallDist));
        End = Globals.Grid.GetDirectionAt(Index);
        DropTileType = Globals.Grid.GetGameTileAt(start).Type;
        FallDist = fallDist;
    }

    // Initialize from a Dispenser
    public DropData(Dispenser dis, int fallDist, int dispenseTotal) {
        DispenseTotal = dispenseTotal;
        Spawn = dis;

        // Calculate drop once we set start
        if (dis.Top) {
            // A top dispenser stacks its tiles above the creation row, so each one travels
            // DispenseTotal rows. With CreationPos.y 0, DispenseTotal 3 and fallDist 1, Start.y is
            // -2 and End.y is 1.
            Start = new Direction(dis.CreationPos.x, (dis.CreationPos.y - (DispenseTotal - fallDist)));
        }
        else {
            Start = dis.CreationPos;
        }
        // End is measured from the creation row, not from Start, so both branches land on the same
        // row.
        End = new Direction(Start.x, (dis.CreationPos.y + fallDist));
        Index = Globals.Grid.GetIndexAt(End, false);

        // Payload
        if (dis.Tally()) {
            UsePayloadSettings = true;
            DropTileType = dis.TileType;
        }
        else {
            DropTileType = GameTileType.None;
        }
        FallDist = fallDist;
    }

    // Convenience to find the next board index above the creationPos for dispensers
    public int FirstBoardIndex {
        get {
            // Dropping from an empty tile, go one above start
            if (Spawn == null) {
                // Board rows are Width indices apart, so this is the +y neighbour, matching the y
                // + 1 of the dispenser branch.
                return (Globals.Grid.GetIndexAt(Start, false) + Globals.Grid.Width);
            }

            // Dropping from the top or a panel, go one above creation pos
            Direction firstBoardDir = new Direction(Spawn.CreationPos.x, (Spawn.CreationPos.y + 1));
            return Globals.Grid.GetIndexAt(firstBoardDir, false);
        }
    }
}
