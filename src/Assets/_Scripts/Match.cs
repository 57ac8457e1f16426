//MATCH ID: [ 4 bits for match type(16 possible matches)] + [ smallest match index shifted 4 left]
using System.Collections.Generic;

/// <summary>
/// This describes a single instance of a match on a grid.
/// Types have been chosen such that "bitmask" matching can be achieved simply.
/// This will help us categorize patterns and conditions.
/// </summary>
public class Match
{

    public GameTileType Tile;
    public MatchType Type;
    /// <summary>
    /// Derived from Type in SetOrientation, not from the layout of Indices.
    /// </summary>
    public bool Vertical;
    public bool PlayerMatch;

    public List<int> Indices = new List<int>();
    /// <summary>
    /// Extra grid indices carried with the match; these may be the only indices when Indices is
    /// empty, which Id allows for.
    /// </summary>
    public List<int> BonusIndices = new List<int>();

    /// <summary>
    /// Direct from Grid.FindMatches.
    /// </summary>
    public Match(List<int> i, List<int> bonuses, MatchType t, GameTileType tt, bool playerMatch = false)
    {
        Indices.AddRange(i);
        // Sorting puts the smallest grid index first, which Id and ToString read as Indices[0].
        Indices.Sort();
        Tile = tt;

        BonusIndices.AddRange(bonuses);
        Type = t;
        // Must run after Type is assigned, because SetOrientation reads only Type.
        SetOrientation();

        PlayerMatch = playerMatch;
    }

    /// <summary>
    /// Takes a single bonus index; this constructor never sets PlayerMatch, so it stays false.
    /// </summary>
    public Match(List<int> i, int bonus, MatchType t, GameTileType tt)
    {
        Indices.AddRange(i);
        Indices.Sort();

        Tile = tt;

        // A negative bonus means there is none, which leaves BonusIndices empty.
        if (bonus >= 0)
            BonusIndices.Add(bonus);

        Type = t;
        SetOrientation();
    }

    public int Id
    {
        get
        {
            // Type fills the low bits and the smallest index is shifted 4 left, since << binds
            // before |: type value 3 with Indices[0] = 10 gives 3 | 160 = 163. The two parts stay
            // apart only while the type value is below 16. With both lists empty, the
            // BonusIndices[0] read throws.
            return Indices.Count > 0 ? (int)Type | Indices[0] << 4 : (int)Type | (BonusIndices[0] << 4);
        }
    }


    /// <summary>
    /// Magic number determining match value. This is our shorthand for "points" based on match type.
    /// 
    /// Score should generally range from .5 - 9.5 or so. 
    /// </summary>
    public float Value
    {
        get
        {
            // A type missing from MatchValues scores 0, as does every type before
            // InitializeMatchValues has run.
            if (MatchValues.ContainsKey(this.Type))
                return MatchValues[this.Type];
            else
                return 0;
        }
    }

    void SetOrientation()
    {
        // Only the seven types listed here count as vertical; every other type, including all H
        // types, is horizontal.
        if (this.Type == MatchType.VEight ||
            this.Type == MatchType.VSeven ||
            this.Type == MatchType.VSix ||
            this.Type == MatchType.VFive ||
            this.Type == MatchType.VFour ||
            this.Type == MatchType.VThree ||
            this.Type == MatchType.VertT)
        {
            Vertical = true;
        }
        else
            Vertical = false;
    }

    public override string ToString()
    {
        // Reads Indices[0] directly, so unlike Id it throws for a match whose Indices list is
        // empty.
        return "MATCH ID: " + this.Id + " TypeId: " + ((int)this.Type).ToString() + " Smallest Index Shifted : " + Indices[0] + " Color: " + Tile.ToString();
    }

    /*STATIC MEMBERS*/
    public static Dictionary<MatchType, float> MatchValues = new Dictionary<MatchType, float>();
    /// <summary>
    /// Maps each match type to the boost type it earns; a type missing here has no entry.
    /// </summary>
    public static Dictionary<MatchType, BoostType> MatchAwards = new Dictionary<MatchType, BoostType>();
    /// <summary>
    /// Uses Dictionary.Add, so a second call throws on the first duplicate key; call it once before
    /// any Value or award lookup.
    /// </summary>
    public static void InitializeMatchValues()
    {
        //REGULAR MATCHES
        MatchValues.Add(MatchType.HThree, .75f);
        // A vertical line scores less than a horizontal line of the same length: VThree is 0.5
        // against 0.75 for HThree.
        MatchValues.Add(MatchType.VThree, .5f);
        MatchValues.Add(MatchType.HFour, 2.5f);
        MatchValues.Add(MatchType.VFour, 2f);
        MatchValues.Add(MatchType.BoxFour, 2f);
        MatchValues.Add(MatchType.HFive, 6.5f);
        MatchValues.Add(MatchType.VFive, 6f);

        //SPECIAL MATCHES
        MatchValues.Add(MatchType.ShapeL, 3.5f);
        MatchValues.Add(MatchType.VertT, 4.5f);
        MatchValues.Add(MatchType.HorzT, 4.5f);
        MatchValues.Add(MatchType.HSix, 7f);
        MatchValues.Add(MatchType.VSix, 7f);
        MatchValues.Add(MatchType.HSeven, 9f);
        MatchValues.Add(MatchType.VSeven, 9f);
        MatchValues.Add(MatchType.HEight, 9f);
        MatchValues.Add(MatchType.VEight, 9f);
        MatchValues.Add(MatchType.HNine, 9f);
        MatchValues.Add(MatchType.VNine, 9f);
        MatchValues.Add(MatchType.FiveT, 9.5f);
        MatchValues.Add(MatchType.Special, 2.5f);

        //MATCH Boosts
        MatchAwards.Add(MatchType.HThree, BoostType.Normal);
        MatchAwards.Add(MatchType.VThree, BoostType.Normal);

        // The four-in-a-row awards are crossed: a horizontal four earns a Vert boost and a
        // vertical four earns a Horz boost.
        MatchAwards.Add(MatchType.HFour, BoostType.Vert);
        MatchAwards.Add(MatchType.VFour, BoostType.Horz);

        MatchAwards.Add(MatchType.BoxFour, BoostType.Normal);

        MatchAwards.Add(MatchType.HFive, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.VFive, BoostType.ColorPurge);

        //SPECIAL MATCHES
        MatchAwards.Add(MatchType.ShapeL, BoostType.Bomb);
        MatchAwards.Add(MatchType.VertT, BoostType.Cross);
        MatchAwards.Add(MatchType.HorzT, BoostType.Cross);

        // From here down, every line of six to nine and FiveT earn ColorPurge, the same as a line
        // of five.
        MatchAwards.Add(MatchType.HSix, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.VSix, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.HSeven, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.VSeven, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.HEight, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.VEight, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.HNine, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.VNine, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.FiveT, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.Special, BoostType.Normal);
    }
}
