/*
 * A border sprite attached to a board tile. Initialize parents it to the tile, stores the sprite
 * name and colours, then PositionEdge rotates it by the orientation value and loads its base and
 * highlight sprites.
 */
using UnityEngine;

public class BoardEdge : MonoBehaviour 
{
    private EdgeOrientation mType;
    private string mSprite;
    private bool mCorner;
    public SpriteRenderer mBaseSprite;
    public SpriteRenderer mHighlightSprite;

	public void Initialize(BoardTile bt, EdgeOrientation type, string sprite, bool corner, Color normal, Color highlight)
    {
        gameObject.transform.SetParent(bt.gameObject.transform, false);
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;
        mCorner = corner;
        mSprite = "Edge" + sprite;

        mType = type;

        mBaseSprite.color = normal;
        mHighlightSprite.color = highlight;

        PositionEdge();
	}

    private void PositionEdge()
    {
        // The enum's integer value is used directly as the z rotation in degrees.
        float angle = (int)mType;
        gameObject.transform.localEulerAngles = new Vector3(0, 0, angle);

        mBaseSprite.sprite = ResourceManager.GetSprite(mSprite);
        mBaseSprite.sortingOrder = 200;

        mHighlightSprite.sprite = ResourceManager.GetSprite(mSprite + "Highlight");
        mHighlightSprite.sortingOrder = 201;

        // Corner pieces are offset toward (-0.5, 0.5), which the parent rotation turns to the
        // matching corner. They draw above flat edges (205/230 against 200/201).
        if (mCorner)
        {
            mBaseSprite.gameObject.transform.localPosition = new Vector3(-0.5f, 0.5f, 0);
            mHighlightSprite.gameObject.transform.localPosition = new Vector3(-0.5f, 0.5f, 0);

            mBaseSprite.sortingOrder = 205;
            mHighlightSprite.sortingOrder = 230;
        }
    }

    public void SetColors(Color norm, Color light)
    {
        mBaseSprite.color = norm;
        mHighlightSprite.color = light;
    }
}
