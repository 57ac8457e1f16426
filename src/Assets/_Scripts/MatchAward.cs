//A "Match Type" awarded at a tile index, with the color of the match.
public class MatchAward
{
    public MatchType MatchType;
    public int Index;
    public GameTileType Color;

    /// <summary>
    /// Empty award: no match type or color, and index -1 for no tile.
    /// </summary>
    public MatchAward()
    {
        MatchType = MatchType.None;
        Index = -1;
        Color = GameTileType.None;
    }

    public MatchAward(MatchType match, int index, GameTileType color)
    {
        MatchType = match;
        Index = index;
        Color = color;
    }
}
