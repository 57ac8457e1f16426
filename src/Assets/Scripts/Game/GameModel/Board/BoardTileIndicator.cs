/*
 * Builds a child text label on the tile at Start and rewrites it each frame with the tile's index
 * and type on two lines; Update does nothing until both the tile and the label exist.
 */
using UnityEngine;

/// <summary>
/// Debug label (Globals.DebugTiles) showing a board tile's index and type on the board.
/// </summary>
public class BoardTileIndicator : MonoBehaviour
{
    private TextMesh mLabel;
    private BoardTile mTile;

    void Start()
    {
        mTile = GetComponent<BoardTile>();
        GameObject label = new GameObject("TileIndicator");
        label.transform.SetParent(transform, false);
        label.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        label.transform.localScale = Vector3.one * 0.1f;
        mLabel = label.AddComponent<TextMesh>();
        mLabel.anchor = TextAnchor.MiddleCenter;
        mLabel.color = Color.black;
        MeshRenderer meshRenderer = label.GetComponent<MeshRenderer>();
        if (meshRenderer == null)
        {
            meshRenderer = label.AddComponent<MeshRenderer>();
        }
        // Sorting order 900 draws the label after renderers of lower order on the same sorting
        // layer.
        meshRenderer.sortingOrder = 900;
    }

    void Update()
    {
        if (mTile != null && mLabel != null)
        {
            mLabel.text = mTile.Index + "\n" + mTile.Type;
        }
    }
}
