/*
 * Shows a row of indicators for a number of moves and greys them out as hits arrive. Initialize
 * builds and colors the row and activates the controller. Hit greys indicators starting from the
 * right end. Terminate destroys the indicators and deactivates the controller, after which
 * Remaining reports 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class LetterMovesController : MonoBehaviour
{


	int mCount;
	int mHits;

	Color FullColor;
	Color EmptyColor;

	bool Active;

	List<GameObject> Indicators = new List<GameObject>();

	public int Remaining
	{
		get
		{
			if (!Active) return 0;
			return mCount - mHits;
		}
	}

	void Start()
	{

	}

	void Update()
	{

	}

	public void Initialize(int count, GameTileType type)
	{
		mCount = count;
		Indicators.Clear();
		mHits = 0;
		float offset = 0.125f;

		for (int i = 0; i < count; i++)
		{
			GameObject go = ResourceManager.Create("LetterMoveIndicator");
			go.transform.SetParent(this.gameObject.transform, false);

			Indicators.Add(go);

			// Centers the row on the parent. For example, with count 4 and offset 0.125 the
			// indicators sit at -0.1875, -0.0625, 0.0625 and 0.1875.
			go.transform.localPosition = new Vector3((i * offset) - ((count * offset * 0.5f) - offset * 0.5f), 0f, 0f);
            go.GetComponent<SpriteRenderer>().color = GetColor(type);
		}

		Active = true;
	}

	public void Terminate()
	{
		for (int i = 0; i < Indicators.Count; i++)
		{
			Destroy(Indicators[i]);
		}

		Indicators.Clear();
		Active = false;
	}

	public void Hit()
	{
		if (!Active) return;

		mHits++;

		// With a count of 4, the first hit greys index 3, the rightmost indicator. Hits beyond the
		// count give a negative index and change no indicator, but mHits keeps increasing.
		int index = mCount - mHits;

		if (index < 0) return;
		if (index >= Indicators.Count) return;

		Indicators[index].GetComponent<SpriteRenderer>().color = Color.grey;
	}

	public void Collect()
	{
		// Marks all moves as used before clearing, so Remaining is 0 both from the count and from
		// the inactive flag.
		mHits = mCount;
		Terminate();
	}

    public void SetDepth(int depth)
    {
        for (int i = 0; i < Indicators.Count; i++)
        {
            Indicators[i].GetComponent<SpriteRenderer>().sortingOrder = depth;
        }
    }

    /// <summary>
    /// Red and Pink map to the same tint; any type not listed falls back to white.
    /// </summary>
    Color GetColor(GameTileType type)
    {
        if(type == GameTileType.Red)
        {
            return Utils.PSDColor(255,172,172,255);
        }
        else if(type == GameTileType.Blue)
        {
            return Utils.PSDColor(156,239,223,255);
        }
        else if(type == GameTileType.Green)
        {
            return Utils.PSDColor(197,244,136,255);
        }
        else if(type == GameTileType.Yellow)
        {
            return Utils.PSDColor(255,241,123,255);
        }
        else if(type == GameTileType.Purple)
        {
            return Utils.PSDColor(229,191,255,255);
        }
        else if(type == GameTileType.Orange)
        {
            return Utils.PSDColor(255,192,94,255);
        }
        else if(type == GameTileType.Pink)
        {
            return Utils.PSDColor(255,172,172,255);
        }

        return Color.white;
    }
}
