/*
 * Builds and tracks a level's spawn sources. Some are dispensers tied to dispenser obstacles on
 * the grid; others are top dispensers for the spawner slots flagged in the level. DispenserManager
 * creates both kinds from LevelData, finds them by grid index, and opens or closes their
 * obstacles. Each Dispenser counts tiles through Tally and reports when a payload is due.
 * Globals.Grid must be set up before any dispenser is built, because the constructors and
 * Initialize read grid positions, widths and sizes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using SimpleJSON;

public class DispenserManager
{
    /// <summary>
    /// Holds both kinds of dispenser, told apart by their Top flag; only the non-top ones added by
    /// CreateDispensers have an Obstacle.
    /// </summary>
    public List<Dispenser> Dispensers = new List<Dispenser>();

    public DispenserManager()
    {
    }

    /// <summary>
    /// Appends to Dispensers without clearing it first, so calling this twice on one manager adds
    /// every dispenser a second time.
    /// </summary>
    public void Initialize(LevelData level)
    {
        CreateDispensers(level);
    }

    public void CreateDispensers(LevelData level)
    {
        for (int i = 0; i < level.SpawnTiles.Count; i++)
        {
            if (!level.SpawnTiles[i].IsDispenser)
            {
                continue;
            }
            Dispenser dispenser = new Dispenser(level.SpawnTiles[i]);
            // When no obstacle is at the dispenser's index, the tile is skipped entirely. A kept
            // dispenser and its obstacle are linked both ways, and the obstacle also gets the
            // tile's spawn settings.
            DispenserObstacle obstacle = (DispenserObstacle)Globals.Grid.GetObstacleTileAt(dispenser.Index);
            if (obstacle != null)
            {
                Dispensers.Add(dispenser);
                dispenser.Obstacle = obstacle;
                obstacle.SetEditorSpawnSettings(level.SpawnTiles[i]);
                obstacle.AttachDispenser(dispenser);
            }
        }

        // Checks spawner slots 0 through 8 and adds a top dispenser for each slot that is set,
        // passing the slot number as its column.
        for (int i = 0; i < 9; i++)
        {
            if (level.Spawners.IsSpawnerAt(i))
            {
                Dispensers.Add(new Dispenser(i));
            }
        }
    }

    public Dispenser GetDispenserAtIndex(int index) 
    {
        for (int i = 0; i < Dispensers.Count; i++)
		{
			int adjustedIndex = Dispensers[i].Index;
			// Top dispensers are matched by the grid index of their CreationPos rather than by
			// Index, because their constructor sets Index to col - 9.
			if(Dispensers[i].Top)
			{
				adjustedIndex = Globals.Grid.GetIndexAt(Dispensers[i].CreationPos, true);
			}
            if (adjustedIndex == index)
            {
                return Dispensers[i];
            }
        }
        // Returns the first match in list order, or null when nothing matches.
        return null;
    }

    public void OpenDispensers(List<Dispenser> list)
    {
        // Each entry must already have an Obstacle, since Open is called on it without a null
        // check.
        for(int i=0; i<list.Count; ++i)
        {
            list[i].Obstacle.Open();
        }
    }

    public void CloseAllDispensers()
    {
        for (int i = 0; i < Dispensers.Count; i++)
        {
            // Only non-top dispensers are closed. A non-top dispenser without an obstacle logs a
            // warning instead of throwing.
            if (Dispensers[i].Top)
            {
                continue;
            }
            if( Dispensers[i].Obstacle == null )
            {
                Logger.Log("Unassigned Dispenser at "+Dispensers[i].Index,WELLEZA.LogLevel.Warning,LogTag.Cascade );
            } else
            {
                Dispensers[i].Obstacle.Close();
            }
        }
    }

    public void PrintDispensers()
    {
        // Collects every dispenser into one string so the whole listing is logged as a single
        // entry.
        StringBuilder sb = new StringBuilder("------ DISPENSERS ON LEVEL ------\n");
        for (int i = 0; i < Dispensers.Count; i++)
        {
            if (Dispensers[i].Top)
            {
                sb.Append("     Top Dispenser : " + Dispensers[i].Index + "\n");
            }
            else
            {
                sb.Append("     Special Dispenser : " + Dispensers[i].Index + " - " + Dispensers[i].PayloadCount +
                    " " + Dispensers[i].PayloadType + ", Every " + Dispensers[i].PayloadInterval + " Tiles.\n");
            }
        }
        Logger.Log(sb.ToString(), WELLEZA.LogLevel.Warning, LogTag.Data);
    }
}

/// <summary>
/// One spawn source. Tally advances TileTicker, PayloadTicker, TotalCount and Cycle; Initialize
/// resets Cycle and PayloadTicker.
/// </summary>
public class Dispenser
{
    public bool Top = false;
    public int Index;
    public int Column;
    public DispenseType PayloadType;
    public int PayloadInterval;
    public int PayloadCount = 0;
    public bool Metered;
    public Direction CreationPos;
    public DispenserObstacle Obstacle;
    public int TileTicker;
    public int TotalCount;
    public int PayloadTicker;
    public int Cycle;
    public GameTileType TileType;
    public int Swaps;
    public BoostType Boost;
    public bool Letter;

    public Dispenser()
    {
    }

    public Dispenser(int col)
    {
        Top = true;
        // For example, column 2 gives Index -7.
        Index = col - 9;
        Column = col;
        PayloadType = DispenseType.None;
        TileType = GameTileType.None;
        PayloadInterval = 0;
        PayloadCount = 0;
        TotalCount = 0;
        TileTicker = 0;
        Initialize();
    }

    public Dispenser(SpawnData data)
    {
        Top = false;
        Index = data.DispenserIndex;
        Column = Globals.Grid.GetColOfIndex(Index);
        PayloadType = data.PayloadType;
        PayloadInterval = data.GrossTileInterval;
        PayloadCount = data.MaxAtOnce;
        Metered = data.Active;
        // StartDispenserFull preloads both counters with the interval, so the first Tally spawns
        // at once. For example, interval 4 sets TileTicker to 4, and the next Tally makes it 5,
        // which is greater than 4.
        TotalCount = data.StartDispenserFull ? data.GrossTileInterval : 0;
        TileTicker = TotalCount;
        Initialize();
    }

    public Direction Position
    {
        get
        {
            if( Top )
            {
              return new Direction(-1,Column);
            } else
            {
                return Globals.Grid.GetDirectionAt(Index);
            }
        }
    }

    void Initialize()
    {
        Cycle = 0;
        PayloadTicker = 0;
        if (Top)
        {
            // Walks down the column from Index in steps of Grid.Width and takes the first on-board
            // cell. CreationPos is that cell with y reduced by one. The early return skips
            // InitializeGameTileSettings for such top dispensers.
            for (int i = Index; i < Globals.Grid.Size; i = i + Globals.Grid.Width)
            {
                if (Globals.Grid.IsOnBoard(i))
                {
                    Direction dir = Globals.Grid.GetDirectionAt(i);
                    CreationPos = new Direction(dir.x, dir.y - 1);
                    return;
                }
            }
        } else
        {
            CreationPos = Globals.Grid.GetDirectionAt(Index);
        }

        InitializeGameTileSettings();
    }

    public bool Tally() //count the number of spawns and returns true when it is time to spawn
    {
        // Returns false without counting anything when PayloadCount is zero, while the level is in
        // MoveResolve, or when there is no payload type.
        if (PayloadCount == 0)
        {
            return false;
        }

        if (Game.Instance.CurrentLevel.LevelState == "MoveResolve")
        {
            return false;
        }

        if (PayloadType == DispenseType.None)
        {
            return false;
        }
        TotalCount++;
        TileTicker++;
        // For example, with interval 3 and count 2, calls one to three return false and calls four
        // and five return true. The fifth call also resets TileTicker to 0 and increments Cycle,
        // so the pattern repeats.
        if( TileTicker > PayloadInterval )
        {
            PayloadTicker++;
            Game.Instance.CurrentLevel.DropItemManager.TallyDispenserPayload();
            if( PayloadTicker >= PayloadCount )
            {
                Cycle++;
                PayloadTicker = 0;
                TileTicker = 0;
            }
            return true;
        }
        return false;
    }

    public void InitializeGameTileSettings()
    {
        TileType = GameUtils.GetGameTileTypeFromDispenseType(PayloadType);

        // Swaps is set only for snowmen; every other type keeps its current value.
        if(PayloadType == DispenseType.SnowMan)
        {
            Swaps = 1;
        }
        string typeAsString = PayloadType.ToString();
        // The enum name is tested for Vertical, then Horizontal, then Letter, and only the first
        // match applies. A name matching none leaves Boost and Letter unchanged.
        if( typeAsString.Contains("Vertical"))
        {
            Boost = BoostType.Vert;
        }
        else if (typeAsString.Contains("Horizontal"))
        {
            Boost = BoostType.Horz;
        }
        else if( typeAsString.Contains("Letter"))
        {
            Letter = true;
        }
    }
}
