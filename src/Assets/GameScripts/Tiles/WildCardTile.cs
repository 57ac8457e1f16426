/*
 * Wild card tile that starts uncolored, showing a jellyfish spine animation, and switches to a
 * static colored tile sprite once Color is set. The animation is tilted by a random angle on
 * Initialize, frozen and shrunk while trapped, and plays directional swap clips; drops, settling
 * and letters are ignored. CurrentContract holds the color contract the tile has signed, which
 * ColorContract clears on release.
 */
using UnityEngine;
using System;

using static Globals;

public class WildCardTile : GameTile
{
    public ColorContract CurrentContract = null;
    bool Evaluated;
    public GameTileType Color;

    #region Common
    public override void Initialize(GameTileData data)
    {
        Evaluated = false;
        base.Initialize(data);
        Color = GameTileType.None;
        // The tilt is between -5 and 20 degrees and relies on mSpineAnim existing once base
        // initialization returns.
        float angle = UnityEngine.Random.Range(-5f, 20f);
        mSpineAnim.GameObj.transform.localEulerAngles = new Vector3(0, 0, angle);
    }

    public override void Terminate()
    {
        base.Terminate();
    }
    #endregion

    #region Visual
    public override void SetSprite()
    {
        if (Color != GameTileType.None)
        {
            Logger.Log("Changing Wild Color to: " + Color, 2);
            SetColor();
        }
        else
        {
            if (mSpineAnim == null)
            {
                mSpineAnim = SpineAnimManager.Instance.GetSpineAnim("JellyfishPrefab", null);
            }

            InitializeSpine();

            mSpineAnim.PlayAnimation("idle", true);
        }
    }

    public void SetColor()
    {
        mSpineAnim.GameObj.SetActive(false);
        TileObj.SetActive(true);
        // The sprite name is the color name, an underscore and the boost name, so a Normal boost
        // loads the color's _Normal sprite.
        string name = Color.ToString() + "_" + Boost.ToString();
        TileSprite.sprite = ResourceManager.GetSprite(name);
    }

    protected override void SetTrap()
    {
        mSpineAnim.SetSpeed(0);
        mSpineAnim.GameObj.transform.localPosition = new Vector3(0, 0.05f, 0);
        mSpineAnim.GameObj.transform.localScale = Vector3.one * 0.85f;
    }

    protected override void UnTrap()
    {
        RestoreSpineAnimation();
    }
    #endregion

    #region Position/Dirc
    public override void DropHit(int fallDist, TileCascadeAction action)
    {

    }

    public override void SetLetter(LetterType t, bool letterTile = false)
    {
    }

    public override void Settle(TileCascadeAction action)
    {
    }

    public override void SpineSwap(Direction dir, bool returnSwap)
    {
        Logger.Log("SpineSwap Direction = " + dir.ToString(), 2);

        string getAnimString = string.Empty;
        // A dir.x of zero means a vertical swap: positive y plays up, otherwise down, and a return
        // swap plays the opposite direction's Back clip.
        switch (dir.x)
        {
            case 0:
                if (dir.y > 0)
                {
                    getAnimString = returnSwap == false ? "up" : "downBack";
                }
                else
                {
                    getAnimString = returnSwap == false ? "down" : "upBack";
                }
                break;
            default:
                // Positive x plays left, or rightBack on return; negative x plays right, or
                // leftBack on return.
                if (dir.x > 0)
                {
                    getAnimString = returnSwap == false ? "left" : "rightBack";
                }
                else
                {
                    getAnimString = returnSwap == false ? "right" : "leftBack";
                }
                break;
        }

        string animName = getAnimString;
        // A forward swap chains three steps: the clip, the same clip with 2 appended, then idle,
        // as in up, up2, looping idle. A return swap plays its single Back clip before idle.
        if (returnSwap == false)
        {
            string animEndName = getAnimString + "2";
            mSpineAnim.PlayAnimation(animName, false, new Action(() =>
            {
                mSpineAnim.PlayAnimation(animEndName, false, new Action(() =>
                {
                    mSpineAnim.PlayAnimation("idle", true);
                }));
            }));
        }
        else
        {
            mSpineAnim.PlayAnimation(animName, false, new Action(() =>
            {
                mSpineAnim.PlayAnimation("idle", true);
            }));
        }
    }
    #endregion
}
