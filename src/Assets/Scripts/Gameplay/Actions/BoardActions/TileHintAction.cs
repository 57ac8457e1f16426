/*
 * Moves the ControlObj children of two tiles back and forth along the line between them for 1.8 s;
 * End then sets both ControlObj local positions back to zero. A missing tile or control object
 * ends the action at once.
 */
using UnityEngine;

/// <summary>
/// Nudges two tiles towards each other a few times to show the player a possible swap.
/// Interrupted when the player touches the board.
/// </summary>
public class TileHintAction : TileAction
{
    GameTile mOther;

    public TileHintAction(GameTile t1, GameTile t2) : base(t1)
    {
        mOther = t2;
    }

    public override bool Start()
    {
        base.Start();
        if (mTile == null || mOther == null || mTile.ControlObj == null || mOther.ControlObj == null)
        {
            End();
            return true;
        }

        // The offset is 15% of the gap between the tiles; |sin(3πt)| gives three out-and-back
        // nudges, the first peaking at t=1/6.
        Vector3 toOther = (mOther.transform.position - mTile.transform.position) * 0.15f;
        Transform c1 = mTile.ControlObj.transform;
        Transform c2 = mOther.ControlObj.transform;
        Animate(0f, 1.8f, (float t) =>
        {
            float nudge = Mathf.Abs(Mathf.Sin(t * Mathf.PI * 3f));
            c1.position = mTile.transform.position + toOther * nudge;
            if (mOther != null)
            {
                c2.position = mOther.transform.position - toOther * nudge;
            }
        }, End);
        return true;
    }

    public override void End()
    {
        if (mTile != null && mTile.ControlObj != null)
        {
            mTile.ControlObj.transform.localPosition = Vector3.zero;
        }
        if (mOther != null && mOther.ControlObj != null)
        {
            mOther.ControlObj.transform.localPosition = Vector3.zero;
        }
        base.End();
    }
}
