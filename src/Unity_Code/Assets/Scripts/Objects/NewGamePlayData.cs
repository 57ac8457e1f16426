/*
 * Settings of one level's play with no logic, only public fields, so a serializer fills it by
 * field name and any field left out keeps its default of false or 0.
 */
using System;

/// <summary>
/// New-schema level game play settings; GamePlayData converts from it.
/// </summary>
[Serializable]
public class NewGamePlayData {

    /// <summary>
    /// The LetterSpawn fields and the ColorLetter fields are two parallel groups of limits,
    /// chances, intervals and life span, one group per kind of letter.
    /// </summary>
    public bool LetterSpawnActive;
    public int LetterSpawnMaxTotal;
    public int LetterSpawnMaxAtOnce;
    public int LetterSpawnUseableChance;
    public int LetterSpawnWildChance;
    public int LetterSpawnLifeSpan;
    public int LetterSpawnNetTileInterval;
    public int LetterSpawnGrossTileInterval;
    public int LetterSpawnNetMovesInterval;
    public int LetterSpawnGrossMovesInterval;

    public int ColorLetterMaxAtOnce;
    public bool ColorLetterDrop;
    public int ColorLetterNetTileInterval;
    public int ColorLetterGrossTileInterval;
    public int ColorLetterNetMovesInterval;
    public int ColorLetterGrossMovesInterval;
    public int ColorLetterUseableChance;
    public int ColorLetterLifeSpan;

    public int Moves;
    public int Seconds;
    public GamePlayMode Mode;
    public int FillLimit;
}
