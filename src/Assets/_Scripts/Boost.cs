//BOOST ID: [4 Bits for Boost Type + the 8 bits for Affected Tile Index (Shifted 4 left.)]
using System.Collections.Generic;

/// <summary>
/// Describes a "Boost" - similar to how a "Match" provides "Points", a Boost is "Stardust".
/// This is our "Currency" and how points are earned and gauged.
/// </summary>
public class Boost
{
	public int SourceIndex;
	public BoostType Type;

	public List<int> Indices = new List<int>();

	public int StarDustCount;

	public Boost(List<int> tiles, int si, BoostType type, int starAffected)
	{
		Indices.AddRange (tiles);
		SourceIndex = si;
		Type = type;
		StarDustCount = starAffected;
	}

	public int Id
    {
		get
        {
			// Type fills the low 4 bits and the first tile index sits above it, e.g. type 2, index
			// 10 gives 2 | 160 = 162. With no tiles the Id is 0.
			return Indices.Count > 0 ? (int)Type | Indices[0] << 4 : 0;
		}
	}

	public override string ToString()
	{
		return "boost: " + this.Type.ToString();
	}
}
