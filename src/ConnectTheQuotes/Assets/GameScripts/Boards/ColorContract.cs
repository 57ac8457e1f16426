/*
 * Records a color claim made by a match group from a source index, with a value and a list of the
 * wild card tiles that signed it; ReleaseContract clears the contract from every signee and from
 * the author.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorContract
{
    public GameTileType Color;
    public float Value;
    public MatchGroup Author;
    public int SourceIndex;
    public List<WildCardTile> Signees;

    public ColorContract(int source, GameTileType type, float value, MatchGroup author)
    {
        Color = type;
        Value = value;
        Author = author;
        SourceIndex = source;
        Signees = new List<WildCardTile>();
    }

    public void ReleaseContract()
    {
        for (int i = 0; i < Signees.Count; ++i)
        {
            Signees[i].CurrentContract = null;
        }
        Author.CurrentContract = null;
    }
    
}
