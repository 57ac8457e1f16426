using UnityEngine;

/// <summary>
/// The player's selected tile hopping over its swap partner, staying on top.
/// </summary>
public class SelectedTileJumpOverAction : TileAction
{
    int mFrom;
    int mTo;
    bool mReturn;
    Vector3 mScale;

    public SelectedTileJumpOverAction(GameTile tile, int from, int to, bool returnSwap = false) : base(tile)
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
        mTile.SetDepth(true);
        mTile.SpineSwap(Globals.Grid.GetDifferenceBetween(mTo, mFrom), mReturn);
        Vector3 a = Globals.Grid.GetPositionOf(mReturn ? mTo : mFrom);
        Vector3 b = Globals.Grid.GetPositionOf(mReturn ? mFrom : mTo);
        Animate(0f, 0.2f, (float t) =>
        {
            float p = mReturn ? Mathf.Sin(t * Mathf.PI) : t;
            mTile.transform.position = Vector3.Lerp(a, b, p);
            mTile.transform.localScale = mScale * (1.1f + 0.15f * Mathf.Sin(t * Mathf.PI));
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
