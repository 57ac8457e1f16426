using UnityEngine;

/// <summary>
/// A snowball rolling into its swap partner's place.
/// </summary>
public class SnowballRollAction : TileAction
{
    int mFrom;
    int mTo;
    bool mReturn;
    Vector3 mScale;

    public SnowballRollAction(GameTile tile, int from, int to, bool returnSwap = false) : base(tile)
    {
        mFrom = from;
        mTo = to;
        mReturn = returnSwap;
    }

    public override bool Start()
    {
        base.Start();
        if (mTile == null)
        {
            End();
            return true;
        }

        mScale = mTile.transform.localScale;
        mTile.SetDepth(false);
        mTile.SpineSwap(Globals.Grid.GetDifferenceBetween(mTo, mFrom), mReturn);
        Vector3 a = Globals.Grid.GetPositionOf(mReturn ? mTo : mFrom);
        Vector3 b = Globals.Grid.GetPositionOf(mReturn ? mFrom : mTo);
        Animate(0f, 0.3f, (float t) =>
        {
            float p = mReturn ? Mathf.Sin(t * Mathf.PI) : t;
            mTile.transform.position = Vector3.Lerp(a, b, p);
            mTile.transform.eulerAngles = new Vector3(0f, 0f, (mTo > mFrom ? -360f : 360f) * p);
        }, Finish);
        return true;
    }

    void Finish()
    {
        if (mTile != null)
        {
            mTile.transform.position = Globals.Grid.GetPositionOf(mTo);
            mTile.transform.localScale = mScale;
            mTile.transform.eulerAngles = Vector3.zero;
            mTile.SetDepth(false);
        }
        End();
    }
}
