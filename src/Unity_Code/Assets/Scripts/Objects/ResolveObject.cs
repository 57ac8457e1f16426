/*
 * Describes a recorded play of a level: its id and version, lists of moves, drops, propagations
 * and boosts, and the final results. MoveData builds an entry from a Move, stamping it with the
 * game's current level time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Facebook.Unity;

[Serializable]
public class PlayData
{
    public long levelID;
    public int Version;

    public List<MoveData> Moves;
    public List<DropData> Drops;
    public List<PropogateData> Propogates;
    public List<BoostsData> Boosts;
    public PlayResultsData Results;

    public PlayData() { }
}

[Serializable]
public class MoveData
{
    public float GameTime;
    public PlayerMoveData Player;
    public float MoveValue;

    public MoveData() {
    }
    /// <summary>
    /// GameTime is read from Game.Instance when this is constructed, so building the entry later
    /// records a later time; MoveValue starts at 0.
    /// </summary>
    public MoveData(Move m) {
        GameTime = Game.Instance.LevelTime;
        Player = new PlayerMoveData();
        Player.SourceIndex = m.SelectedIndex;
        Player.SwapIndex = m.TargetIndex;
        MoveValue = 0;
    }
}

[Serializable]
public class PlayerMoveData
{
    public int SourceIndex;
    public int SwapIndex;

    public PlayerMoveData() { }
}

[Serializable]
public class CascadeData
{

    List<int> Indices;
    List<GameTileType> Tiles;
    List<LetterType> Letters;

    public CascadeData(){}
}

[Serializable]
public class PlayResultsData
{
    public bool Win;
    public int MoveCount;
    public int MovesRemaining;
    public int UnfilledLetters;
    public int Score;
    public float Time;

    public PlayResultsData() { }
}

[Serializable]
public class BoostsData
{
    public float GameTime;
    public PowerUpType Type;
    public List<int> Indices;

    public BoostsData() { }
}
