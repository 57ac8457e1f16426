/*
 * Builds the tile editor's palette as a flat list of TileEditData in display order, where each
 * entry's Index equals its position in the list. It starts with one entry for every colour in
 * Game.Instance.Tiles.ColorTiles crossed with four boosts, then adds a fixed run of special,
 * board, obstacle and deep entries. Initialize clears the list first, so calling it again rebuilds
 * the palette instead of appending to it. Each entry's field choices decide which branch of
 * TileEditUtil.SetTile applies it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileEditorData
{
    /// <summary>
    /// Entry Index and list position stay equal because index is incremented after every Add.
    /// </summary>
    public List<TileEditData> Tiles = new List<TileEditData>();

    public TileEditorData()
    {
        // The constructor builds the list at once, so Game.Instance.Tiles and its ColorTiles must
        // already be set up.
        Initialize();
    }

    public void Initialize()
    {
        Tiles.Clear();

        // This order fixes the four consecutive entries for each colour.
        List<BoostType> boosts = new List<BoostType>() { BoostType.Normal, BoostType.Horz, BoostType.Vert, BoostType.Letter };
        int index = 0;

        // With the six colours added by TilesReference.SetColors, this fills indices 0 to 23;
        // colour i with boost k sits at i * 4 + k, so Pink (i 2) with Vert (k 2) is 10.
        for (int i = 0; i < Game.Instance.Tiles.ColorTiles.Count; i++)
        {
            for (int k = 0; k < boosts.Count; k++)
            {
                TileEditData tedata = new TileEditData();
                tedata.Type = Game.Instance.Tiles.ColorTiles[i].Type;
                tedata.Boost = boosts[k];
                tedata.ObsSettings = 0;
                tedata.Index = index;
                tedata.BoardType = BoardTileType.Normal;
                tedata.Rand = false;
				// The sprite name is built from both the type and the boost, so each colour/boost
				// pair shows its own image.
				tedata.Image = ResourceManager.GetSprite(Utils.GetTileSpriteName(tedata.Type, tedata.Boost));
                Tiles.Add(tedata);
                index++;
            }
        }

        // With six colours, the fixed entries start here at index 24.
        TileEditData purge = new TileEditData(BoardTileType.Normal, GameTileType.ColorPurge, BoardTileType.Normal, BoostType.ColorPurge, 0, 0, index, false, ResourceManager.GetSprite("Purge_Normal"));
        Tiles.Add(purge);
        index++;

        TileEditData bomb = new TileEditData(BoardTileType.Normal, GameTileType.Box, BoardTileType.Normal, BoostType.Bomb, 0, 0, index, false, ResourceManager.GetSprite("Sunflower_Normal"));
        Tiles.Add(bomb);
        index++;

        TileEditData cross = new TileEditData(BoardTileType.Normal, GameTileType.LineClear, BoardTileType.Normal, BoostType.Cross, 0, 0, index, false, ResourceManager.GetSprite("LineClear_Normal"));
        Tiles.Add(cross);
        index++;

        // Type None with Rand true sends this entry to SetTile's game-tile branch, which creates a
        // random tile.
        TileEditData random = new TileEditData(BoardTileType.Normal, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 0, 0, index, true, ResourceManager.GetSprite("Editor_RandomColor"));
        Tiles.Add(random);
        index++;

        // Slick is an obstacle board type, so SetTile uses its obstacle branch, and because Slick
        // is intrusive it removes the game tile.
        TileEditData slick = new TileEditData(BoardTileType.Slick, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 0, 0, index, false, ResourceManager.GetSprite("Editor_Slick"));
        Tiles.Add(slick);
        index++;

        // SetTile tests Empty before Rand, so this entry wipes the cell even though Rand is true.
        TileEditData empty = new TileEditData(BoardTileType.Empty, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 0, 0, index, true, ResourceManager.GetSprite("Editor_EmptyGrid"));
        Tiles.Add(empty);
        index++;

        // No game type, no Rand, no obstacle and no deep type, so SetTile takes its last branch
        // and leaves a bare Normal board cell.
        TileEditData blank = new TileEditData(BoardTileType.Normal, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 0, 0, index, false, ResourceManager.GetSprite("Editor_Blank"));
        Tiles.Add(blank);
        index++;

        // This is the only entry built with the isEdge argument true; SetTile sends it to
        // MakeSink.
        TileEditData sink = new TileEditData(BoardTileType.Sink, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 0, 0, index, true, ResourceManager.GetSprite("Editor_ExitLane"), true);
        Tiles.Add(sink);
        index++;

        // The three Block entries differ only by ObsSettings (3, 2, 1) and sprite.
        TileEditData block3 = new TileEditData(BoardTileType.Block, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 3, 0, index, false, ResourceManager.GetSprite("grassRock3Health_1"));
        Tiles.Add(block3);
        index++;

        TileEditData block2 = new TileEditData(BoardTileType.Block, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 2, 0, index, false, ResourceManager.GetSprite("grassRock2Health_1"));
        Tiles.Add(block2);
        index++;

        TileEditData block1 = new TileEditData(BoardTileType.Block, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 1, 0, index, false, ResourceManager.GetSprite("grassRock1Health_5"));
        Tiles.Add(block1);
        index++;

        TileEditData net = new TileEditData(BoardTileType.Net, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 0, 0, index, false, ResourceManager.GetSprite("Net"));
        Tiles.Add(net);
        index++;

        // Water has a Normal board type and a game tile type, so it is painted as a game tile.
        TileEditData water = new TileEditData(BoardTileType.Normal, GameTileType.Water, BoardTileType.Normal, BoostType.Normal, 0, 0, index, false, ResourceManager.GetSprite("Water_Normal"));
        Tiles.Add(water);
        index++;

        // Painting a consumer onto an existing consumer opens its options dialog instead of
        // replacing it.
        TileEditData consumer = new TileEditData(BoardTileType.Consumer, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 1, 0, index, false, ResourceManager.GetSprite("WildFlower"));
        Tiles.Add(consumer);
        index++;

        TileEditData item = new TileEditData(BoardTileType.Normal, GameTileType.Item, BoardTileType.Normal, BoostType.Normal, 0, 0, index, false, ResourceManager.GetSprite("Item_Normal"));
        Tiles.Add(item);
        index++;

        TileEditData itemStrong = new TileEditData(BoardTileType.Normal, GameTileType.ItemStrong, BoardTileType.Normal, BoostType.Normal, 0, 0, index, false, ResourceManager.GetSprite("SeedDrop_Normal"));
        Tiles.Add(itemStrong);
        index++;

        TileEditData virus = new TileEditData(BoardTileType.Virus, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 0, 0, index, false, ResourceManager.GetSprite("Thorns"));
        Tiles.Add(virus);
        index++;

        // The Frozen levels 3, 2, 1 travel in ObsSettings, as with Block.
        TileEditData frozen3 = new TileEditData(BoardTileType.Frozen, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 3, 0, index, false, ResourceManager.GetSprite("Frozen_3"));
        Tiles.Add(frozen3);
        index++;

        TileEditData frozen2 = new TileEditData(BoardTileType.Frozen, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 2, 0, index, false, ResourceManager.GetSprite("Frozen_2"));
        Tiles.Add(frozen2);
        index++;

        TileEditData frozen1 = new TileEditData(BoardTileType.Frozen, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 1, 0, index, false, ResourceManager.GetSprite("Frozen_1"));
        Tiles.Add(frozen1);
        index++;

        TileEditData snowBall = new TileEditData(BoardTileType.Normal, GameTileType.Snowball, BoardTileType.Normal, BoostType.Normal, 0, 0, index, false, ResourceManager.GetSprite("Editor_SnowBall"));
        Tiles.Add(snowBall);
        index++;

        // The cactus is created with the VShape boost rather than Normal.
        TileEditData cactus = new TileEditData(BoardTileType.Normal, GameTileType.Cactus, BoardTileType.Normal, BoostType.VShape, 0, 0, index, false, ResourceManager.GetSprite("Editor_Cactus"));
        Tiles.Add(cactus);
        index++;

        // The clay entries have a Clay DeepType and a Normal board type with no game type, so
        // SetTile uses its deep-tile branch with DeepSettings 2 or 1.
        TileEditData clay2 = new TileEditData(BoardTileType.Normal, GameTileType.None, BoardTileType.Clay, BoostType.Normal, 0, 2, index, false, ResourceManager.GetSprite("Clay_2"));
        Tiles.Add(clay2);
        index++;

        TileEditData clay1 = new TileEditData(BoardTileType.Normal, GameTileType.None, BoardTileType.Clay, BoostType.Normal, 0, 1, index, false, ResourceManager.GetSprite("Clay_1"));
        Tiles.Add(clay1);
        index++;

        TileEditData firefly = new TileEditData(BoardTileType.FireFly, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 0, 0, index, false, ResourceManager.GetSprite("Editor_FireFly_1"));
        Tiles.Add(firefly);
        index++;

        // Selecting a dispenser also registers it with the editor dialog through SetObstacleTile.
        TileEditData dispenser = new TileEditData(BoardTileType.Dispenser, GameTileType.None, BoardTileType.Normal, BoostType.Normal, 0, 0, index, false, ResourceManager.GetSprite("Editor_Dispenser"));
        Tiles.Add(dispenser);
        index++;

        TileEditData blossom = new TileEditData(BoardTileType.Normal, GameTileType.Blossom, BoardTileType.Normal, BoostType.Normal, 0, 0, index, false, ResourceManager.GetSprite("Blossom_1"));
        Tiles.Add(blossom);
        index++;

        // This is the last entry, so its Index equals Tiles.Count - 1.
        TileEditData wild = new TileEditData(BoardTileType.Normal, GameTileType.Wild, BoardTileType.Normal, BoostType.Normal, 0, 0, index, false, ResourceManager.GetSprite("Water_Normal"));
        Tiles.Add(wild);
        index++;
    }
}
