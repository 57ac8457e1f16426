/// <summary>
/// One group cell and the edge type of each of its four quadrants; the parameterless constructor
/// starts every quadrant as Center, which BaseTileGroup keeps wherever no edge key matches.
/// </summary>
public class GroupTile
{
    public int Index;
    public EdgeType[] Edges = new EdgeType[4];

    public GroupTile(int index, EdgeType edge0, EdgeType edge1, EdgeType edge2, EdgeType edge3)
    {
        Index = index;
        Edges[0] = edge0;
        Edges[1] = edge1;
        Edges[2] = edge2;
        Edges[3] = edge3;
    }

    public GroupTile()
    {
        Edges[0] = EdgeType.Center;
        Edges[1] = EdgeType.Center;
        Edges[2] = EdgeType.Center;
        Edges[3] = EdgeType.Center;
    }
}
