/*
 * Keeps one tile group's cell indices, fill limit and repeat count, and draws the group as a
 * single mesh plus a text label showing how much damage is left. Initialize copies the group data
 * in. BuildVisuals must run before Damage or UpdateDamage, because it creates the label those two
 * write to. Mesh building runs SetEdgeMapings to fill two lookup tables, then CreateBaseObject to
 * place the mesh object at the group's corner (mMinPosition). GetGroupEdgeArray then picks an edge
 * type for each quarter of each cell from its neighbours, and CreateTileQuads/CreateQuad append
 * quarter-cell quads textured from an 8 by 8 atlas. GetData turns the current state back into a
 * TileGroupData.
 */
using Stores;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseTileGroup
{
    protected int mIndex;
    /// <summary>
    /// Read only by the Type property; GetData uses the separately stored mType instead.
    /// </summary>
    private TileGroupData mData;
    private List<int> mIndices;
    private int mRepeat;
    private TileGroupType mType;

    protected GameObject mParent;
    private TextMesh mDamageAmountMesh;

    /// <summary>
    /// Atlas cell (column, row counted from the top) for each edge type, read by GetUVs and filled
    /// by SetEdgeMapings.
    /// </summary>
    private System.Collections.Generic.Dictionary<EdgeType, Direction> mEdgeUVMap = new Dictionary<EdgeType, Direction>();
    /// <summary>
    /// Maps the neighbour key built in GetGroupEdgeArray (quadrant * 8 plus three match bits) to
    /// the edge type drawn in that quadrant.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, EdgeType> mEdgeIndexTypeMap = new Dictionary<int, EdgeType>();

    protected GroupShape mShape;
    private int mBaseIndex = 0;
    /// <summary>
    /// World corner where the mesh object sits, set by CreateBaseObject; CreateTileQuads subtracts
    /// it so vertices are local to that object.
    /// </summary>
    private Vector3 mMinPosition = Vector3.zero;

    // Damage Bars
    protected int mFull;
    /// <summary>
    /// Damage taken so far; starts at 0, rises in Damage, and the label shows mFull - mFill.
    /// </summary>
    protected int mFill;

    // Damage Effect
    protected SpriteRenderer mCenterPieceImage;

    #region Data Access

    public int Index
    {
        get { return mIndex; }
    }

    public TileGroupType Type
    {
        get { return mData.Type; }
    }

    public int Size
    {
        get { return mIndices.Count; }
    }

    public Grid GameGrid
    {
        // Resolved through Game.Instance on every access, so it needs a current level with a
        // board.
        get { return Game.Instance.CurrentLevel.Board.Grid; }
    }

    #endregion

    /// <summary>
    /// mFill is not reset here, only mFull, so the fill keeps any earlier value.
    /// </summary>
    public virtual bool Initialize(TileGroupData data)
    {
        mData = data;
        mIndex = data.SourceIndex;
        mType = data.Type;
        mFull = data.FillLimit;
        mRepeat = data.Repeat;
        // A null index list becomes an empty one, so Size and every loop over mIndices work on an
        // empty group.
        if (data.Indices == null)
        {
            mIndices = new List<int>();
        }
        else
        {
            // This is the same list object as data.Indices, so AddIndex and RemoveIndex also
            // change the list held by the data.
            mIndices = data.Indices;
        }

        return true;
    }

    public virtual void Terminate()
    {

    }

    /// <summary>
    /// Adds amount to the fill and refreshes the label; for example, fill limit 5 after two hits of
    /// 2 shows 1. The type only reaches the log, and color is not used.
    /// </summary>
    public virtual void Damage(DamageType type, int amount, GameTileType color)
    {
        Logger.Log("*** - TRIGGER GROUP: " + Type + " at index: " + Index + " with " + type + " damage",
          1, LogTag.Default);

        mFill += amount;
        UpdateDamage();
    }

    public void PerformGroupAction()
    {
    }

    public void UpdateDamage()
    {
        // Not clamped, so the label goes negative once mFill passes mFull.
        string amount = (mFull - mFill).ToString();
        mDamageAmountMesh.text = amount;
    }

    public int[] GetIndexArray()
    {
        // Returns a copy, so changing the array does not touch the group's list.
        int[] array = new int[Size];
        for (int i = 0; i < Size; ++i)
        {
            array[i] = mIndices[i];
        }
        return array;
    }

    // Charm Mechanics
    public List<int> GetUnconenctedGroupees()
    {
        // Empty cells and key groupees are skipped; the cast assumes any obstacle in a group cell
        // is a GroupeeBoardTile and throws InvalidCastException otherwise.
        List<int> unconnected = new List<int>();
        for (int i = 0; i < mIndices.Count; ++i)
        {
            var groupee = (GroupeeBoardTile)Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(mIndices[i]);
            if (groupee == null || groupee.IsKey)
                continue;
            // Collects groupees whose own index the grid reports as not connected to their
            // GroupIndex.
            if (!Game.Instance.CurrentLevel.Board.Grid.AreIndexTypesConnected(groupee.Index, groupee.GroupIndex))
            {
                unconnected.Add(groupee.Index);
            }
        }
        return unconnected;
    }

    /// <summary>
    /// Keeps the list free of duplicates; a repeated index is logged at level 2 and ignored.
    /// </summary>
    public void AddIndex(int index)
    {
        // Make sure this index is not already in the list
        for (int i = 0; i < mIndices.Count; ++i)
        {
            if (mIndices[i] == index)
            {
                Logger.Log("This Group already contains index " + index, 2, LogTag.Default);
                return;
            }
        }
        mIndices.Add(index);
    }

    public void RemoveIndex(int index)
    {
        for (int i = 0; i < mIndices.Count; ++i)
        {
            if (mIndices[i] == index)
            {
                mIndices.RemoveAt(i);
            }
        }
    }

    public TileGroupData GetData()
    {
        // Uses mType from Initialize rather than mData.Type, and Index is the group's source
        // index.
        return new TileGroupData(Index, mType, mIndices, mRepeat, mFull);
    }

    /// <summary>
    /// Creates the parent object under the board's grid parent, builds the mesh, then the damage
    /// label. It needs Initialize first, since everything here reads mIndices and Type.
    /// </summary>
    public virtual void BuildVisuals()
    {
        mParent = new GameObject(Type + " Group");
        mParent.transform.position = Vector3.zero;
        mParent.transform.SetParent(Game.Instance.CurrentLevel.Board.GridParent.transform, false);

        CreateBaseMesh();
        

        // The label sits at the source index cell, scaled to 0.1, with sorting order 402 so it
        // draws over the mesh at 400.
        var indicator = new GameObject("Damage Renderer");
        indicator.transform.SetParent(mParent.transform);
        indicator.transform.position = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(mIndex);
        indicator.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        var m = indicator.AddComponent<MeshRenderer>();
        m.sortingOrder = 402;
        mDamageAmountMesh = indicator.AddComponent<TextMesh>();
        mDamageAmountMesh.fontSize = 90;
        // Sets the initial text to the full fill limit minus any fill already taken.
        UpdateDamage();
    }

    private void CreateBaseMesh()
    {
        // Both tables must be filled before GetGroupEdgeArray and GetUVs read them.
        SetEdgeMapings();

        // Also sets mMinPosition, which CreateTileQuads needs, so this must come before the quad
        // loop.
        var baseObject = CreateBaseObject();

        var groupArrays = GetGroupEdgeArray();

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> indices = new List<int>();

        for (int i = 0; i < groupArrays.Count; ++i)
        {
            CreateTileQuads(groupArrays[i], vertices, uvs, indices);
        }


        var meshFilter = baseObject.GetComponent<MeshFilter>();

        // Without a MeshFilter on the created quad, the built geometry is dropped and the object
        // keeps whatever mesh it had.
        if (meshFilter == null)
        {
            return;
        }

        meshFilter.mesh.SetVertices(vertices);
        meshFilter.mesh.SetUVs(0, uvs);

        // SetIndices is given an array here, so the list is copied; each quad added six entries
        // (two triangles).
        int[] newIndices = new int[indices.Count];

        for (int i = 0; i < indices.Count; ++i)
        {
            newIndices[i] = indices[i];
        }

        meshFilter.mesh.SetIndices(newIndices, MeshTopology.Triangles, 0);
    }

    private GameObject CreateBaseObject()
    {
        mMinPosition = GetGroupPosition();

        var baseObject = ResourceManager.Create("Quad");
        baseObject.transform.position = mMinPosition;
        baseObject.transform.SetParent(mParent.transform, false);
        var meshRenderer = baseObject.GetComponent<MeshRenderer>();
        meshRenderer.sortingOrder = 400;

        // KoiPond gets its own material; every other group type uses the volcano material.
        string material = Type == TileGroupType.KoiPond ? "TestKoiPondMaterial" : "TestVolcanoMaterial";
        meshRenderer.material = Resources.Load("Materials/" + material) as Material;

        mShape = baseObject.GetComponent<GroupShape>();

        return baseObject;
    }

    private Vector3 GetGroupPosition()
    {
        // Finds the smallest column and the largest row over the group's cells. Because left
        // starts at 8 the column never exceeds 8, and up starts at 0. Cells (2,3), (3,3) and (2,4)
        // give (2,4).
        int left = 8;
        int up = 0;
        for (int i = 0; i < mIndices.Count; ++i)
        {
            Direction dir = GameGrid.GetDirectionAt(mIndices[i]);
            left = dir.x < left ? dir.x : left;
            up = dir.y > up ? dir.y : up;
        }
        int leftUp = GameGrid.GetIndexAt(new Direction(left, up), false);

        // Despite its name this holds the full square width; it is halved below.
        float halfSize = GameGrid.SquareDimensions.x;

        // Shifts from that cell's centre by half a square in -x and -y, onto the cell's corner.
        return GameGrid.GetPositionOf(leftUp) + new Vector3(-halfSize * 0.5f, -halfSize * 0.5f, 0);
    }

    private List<GroupTile> GetGroupEdgeArray()
    {
        List<GroupTile> groupArrays = new List<GroupTile>();
        for (int i = 0; i < mIndices.Count; ++i)
        {
            GroupTile groupArray = new GroupTile();
            groupArray.Index = mIndices[i];
            var neighbors = GameGrid.GetGroupTypesTouching(mIndices[i]);
            // For quadrant n, ul is a diagonal slot (0, 2, 5 or 7). u is slot 1 for quadrants 0
            // and 1 and slot 6 for 2 and 3. l is slot 3 for even and slot 4 for odd quadrants.
            for (int n = 0; n < 4; ++n)
            {
                var ul = n < 2 ? neighbors[n * 2] : neighbors[(n - 2) * 2 + 5];
                var u = n < 2 ? neighbors[1] : neighbors[6];
                var l = n % 2 == 0 ? neighbors[3] : neighbors[4];
                // A ul match adds 4, a u match 2 and an l match 1, plus n * 8. Quadrant 1 with
                // only u matching gives 8 + 2 = 10, Right; quadrant 0 with all three matching
                // gives 7, Center. Keys 4, 12, 20 and 28 (only the diagonal matches) are absent,
                // so such a quadrant keeps GroupTile's Center default.
                int key = (ul == Type ? 4 : 0) + (u == Type ? 2 : 0) + (l == Type ? 1 : 0) + n * 8;
                if (mEdgeIndexTypeMap.ContainsKey(key))
                {
                    groupArray.Edges[n] = mEdgeIndexTypeMap[key];
                }
            }
            groupArrays.Add(groupArray);
        }
        return groupArrays;
    }

    private void CreateTileQuads(GroupTile tile, List<Vector3> verts, List<Vector2> uvs, List<int> indices)
    {
        float halfSize = GameGrid.SquareDimensions.x * 0.5f;
        // Cell corner made relative to mMinPosition, because the vertices belong to the base
        // object placed there.
        Vector3 tilePos = GameGrid.GetPositionOf(tile.Index) - new Vector3(halfSize, halfSize, 0);
        Vector3 tileOffset = tilePos - mMinPosition;
        for (int i = 0; i < tile.Edges.Length; ++i)
        {
            // Each of the four quadrants gets its own quarter-size quad with its own edge type.
            Vector3 origin = tileOffset + QuadrentOffset(i);
            CreateQuad(tile.Edges[i], origin, verts, uvs, indices);
        }
    }

    private void CreateQuad(EdgeType edge, Vector3 origin, List<Vector3> verts, List<Vector2> uvs, List<int> indices)
    {
        float halfSize = GameGrid.SquareDimensions.x * 0.5f;

        // Geometry
        verts.Add(origin);
        // Vertex order is origin, far corner, lower-right, upper-left; GetUVs returns texture
        // coordinates in the same order.
        verts.Add(origin + new Vector3(halfSize, halfSize, 0));
        verts.Add(origin + new Vector3(halfSize, 0, 0));
        verts.Add(origin + new Vector3(0, halfSize, 0));

        // UVS
        uvs.AddRange(GetUVs(edge));

        // Indices
        int start = verts.Count - 4;
        // Triangles (0,1,2) and (1,0,3) split the quad along the diagonal from origin to the far
        // corner.
        indices.Add(start);
        indices.Add(start + 1);
        indices.Add(start + 2);

        indices.Add(start + 1);
        indices.Add(start);
        indices.Add(start + 3);

        // if an inner corner is added, add its brother to the left.
        if (edge == EdgeType.UpperLeftInnerCorner3)
        {
            // The types added below are not among these four, so the recursion stops after one
            // extra quad, placed one quadrant diagonally away from this one.
            Vector3 o = origin + new Vector3(-halfSize, halfSize, 0);
            CreateQuad(EdgeType.UpperLeftInnerCorner0, o, verts, uvs, indices);
        }
        else if (edge == EdgeType.UpperRightInnerCorner2)
        {
            Vector3 o = origin + new Vector3(halfSize, halfSize, 0);
            CreateQuad(EdgeType.UpperRightInnerCorner1, o, verts, uvs, indices);
        }
        else if (edge == EdgeType.LowerLeftInnerCorner1)
        {
            Vector3 o = origin + new Vector3(-halfSize, -halfSize, 0);
            CreateQuad(EdgeType.LowerLeftInnerCorner2, o, verts, uvs, indices);
        }
        else if (edge == EdgeType.LowerRightInnerCorner0)
        {
            Vector3 o = origin + new Vector3(halfSize, -halfSize, 0);
            CreateQuad(EdgeType.LowerRightInnerCorner3, o, verts, uvs, indices);
        }
    }


    private void CreateMeshAt(GameObject group, int index, int quadrant, EdgeType edge)
    {
    }

    private Vector3 QuadrentOffset(int quadrent)
    {
        Vector2 halfSize = GameGrid.SquareDimensions * 0.5f;
        // Quadrants 0 and 1 move up by half a square and quadrants 1 and 3 move right; quadrant 2
        // stays at the cell corner.
        Vector3 offset = new Vector3(quadrent % 2 == 0 ? 0 : halfSize.x, quadrent > 1 ? 0 : halfSize.y, 0);
        return offset;
    }

    private List<Vector2> GetUVs(EdgeType edge, bool innerCorner = false)
    {
        // Throws KeyNotFoundException for an edge type missing from the table.
        Direction grid = mEdgeUVMap[edge];
        // The table counts rows from the top, while the texture's v coordinate runs upward, hence
        // 7 - y.
        int iy = 7 - grid.y;
        const float size = 1.0f / 8;

        List<Vector2> uvs = new List<Vector2>();

        for (int i = 0; i < 4; ++i)
        {
            // Corners in eighths are (x, iy), (x+1, iy+1), (x+1, iy), (x, iy+1). Center at (3,3)
            // gives (0.375,0.5), (0.5,0.625), (0.5,0.5), (0.375,0.625). With innerCorner the far
            // corner spans two cells.
            float x = size * (i == 0 || i == 3 ? grid.x : innerCorner ? grid.x + 2 : grid.x + 1);
            float y = size * (i % 2 == 0 ? iy : innerCorner ? iy + 2 : iy + 1);
            Vector2 uv = new Vector2(x, y);
            uvs.Add(uv);
        }
        return uvs;
    }

    private void SetEdgeMapings()
    {
        // Cleared before adding because Dictionary.Add throws on an existing key, so a second
        // BuildVisuals would otherwise fail.
        mEdgeUVMap.Clear();

        mEdgeUVMap.Add(EdgeType.UpperLeftOuterCorner, new Direction(2, 0));
        mEdgeUVMap.Add(EdgeType.UpperRightOuterCorner, new Direction(4, 0));
        mEdgeUVMap.Add(EdgeType.LowerLeftOuterCorner, new Direction(2, 6));
        mEdgeUVMap.Add(EdgeType.LowerRightOuterCorner, new Direction(4, 6));

        mEdgeUVMap.Add(EdgeType.UpperLeftInnerCorner3, new Direction(2, 2));
        mEdgeUVMap.Add(EdgeType.UpperRightInnerCorner3, new Direction(5, 2));
        mEdgeUVMap.Add(EdgeType.LowerLeftInnerCorner3, new Direction(2, 5));
        mEdgeUVMap.Add(EdgeType.LowerRightInnerCorner3, new Direction(5, 5));

        mEdgeUVMap.Add(EdgeType.UpperLeftInnerCorner2, new Direction(1, 2));
        mEdgeUVMap.Add(EdgeType.UpperRightInnerCorner2, new Direction(4, 2));
        mEdgeUVMap.Add(EdgeType.LowerLeftInnerCorner2, new Direction(1, 5));
        mEdgeUVMap.Add(EdgeType.LowerRightInnerCorner2, new Direction(4, 5));

        mEdgeUVMap.Add(EdgeType.UpperLeftInnerCorner1, new Direction(2, 1));
        mEdgeUVMap.Add(EdgeType.UpperRightInnerCorner1, new Direction(5, 1));
        mEdgeUVMap.Add(EdgeType.LowerLeftInnerCorner1, new Direction(2, 4));
        mEdgeUVMap.Add(EdgeType.LowerRightInnerCorner1, new Direction(5, 4));

        mEdgeUVMap.Add(EdgeType.UpperLeftInnerCorner0, new Direction(1, 1));
        mEdgeUVMap.Add(EdgeType.UpperRightInnerCorner0, new Direction(4, 1));
        mEdgeUVMap.Add(EdgeType.LowerLeftInnerCorner0, new Direction(1, 4));
        mEdgeUVMap.Add(EdgeType.LowerRightInnerCorner0, new Direction(4, 4));

        mEdgeUVMap.Add(EdgeType.Top, new Direction(3, 0));
        mEdgeUVMap.Add(EdgeType.Bottom, new Direction(3, 6));
        mEdgeUVMap.Add(EdgeType.Right, new Direction(6, 3));
        mEdgeUVMap.Add(EdgeType.Left, new Direction(0, 3));
        mEdgeUVMap.Add(EdgeType.Center, new Direction(3, 3));

        // Keys 4, 12, 20 and 28 are left out on purpose so those quadrants fall back to Center.
        mEdgeIndexTypeMap.Clear();

        mEdgeIndexTypeMap.Add(0, EdgeType.UpperLeftOuterCorner);
        mEdgeIndexTypeMap.Add(1, EdgeType.Top);
        mEdgeIndexTypeMap.Add(2, EdgeType.Left);
        mEdgeIndexTypeMap.Add(3, EdgeType.UpperLeftInnerCorner3);
        mEdgeIndexTypeMap.Add(5, EdgeType.UpperRightInnerCorner3);
        mEdgeIndexTypeMap.Add(6, EdgeType.LowerLeftInnerCorner3);
        mEdgeIndexTypeMap.Add(7, EdgeType.Center);

        mEdgeIndexTypeMap.Add(8, EdgeType.UpperRightOuterCorner);
        mEdgeIndexTypeMap.Add(9, EdgeType.Top);
        mEdgeIndexTypeMap.Add(10, EdgeType.Right);
        mEdgeIndexTypeMap.Add(11, EdgeType.UpperRightInnerCorner2);
        mEdgeIndexTypeMap.Add(13, EdgeType.UpperLeftInnerCorner2);
        mEdgeIndexTypeMap.Add(14, EdgeType.LowerRightInnerCorner2);
        mEdgeIndexTypeMap.Add(15, EdgeType.Center);

        mEdgeIndexTypeMap.Add(16, EdgeType.LowerLeftOuterCorner);
        mEdgeIndexTypeMap.Add(17, EdgeType.Bottom);
        mEdgeIndexTypeMap.Add(18, EdgeType.Left);
        mEdgeIndexTypeMap.Add(19, EdgeType.LowerLeftInnerCorner1);
        mEdgeIndexTypeMap.Add(21, EdgeType.LowerRightInnerCorner1);
        mEdgeIndexTypeMap.Add(22, EdgeType.UpperLeftInnerCorner1);
        mEdgeIndexTypeMap.Add(23, EdgeType.Center);

        mEdgeIndexTypeMap.Add(24, EdgeType.LowerRightOuterCorner);
        mEdgeIndexTypeMap.Add(25, EdgeType.Bottom);
        mEdgeIndexTypeMap.Add(26, EdgeType.Right);
        mEdgeIndexTypeMap.Add(27, EdgeType.LowerRightInnerCorner0);
        mEdgeIndexTypeMap.Add(29, EdgeType.LowerLeftInnerCorner0);
        mEdgeIndexTypeMap.Add(30, EdgeType.UpperRightInnerCorner0);
        mEdgeIndexTypeMap.Add(31, EdgeType.Center);
    }
}
