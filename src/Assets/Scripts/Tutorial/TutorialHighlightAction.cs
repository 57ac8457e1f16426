/*
 * A tutorial action. On Start it hides the game HUD and registers itself as the tutorial's current
 * highlight. It then highlights the listed game and obstacle tiles and fades a dark overlay in to
 * 0.75 alpha. Each frame, ActiveUpdate moves whichever fade is running forward over 0.4 seconds.
 * End turns the tile highlights off and fades the overlay out. Only when that fade finishes does
 * Finish clear the tutorial flags, destroy the overlay and complete the base action.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Darkens the board except the tiles at the given indices ("i;j;k"); TutorialManager asks it which
/// indices stand out.
/// </summary>
public class TutorialHighlightAction : BaseAction
{
    /// <summary>
    /// The board indices parsed from args; duplicates are kept.
    /// </summary>
    private List<int> Highlights = new List<int>();
    private GameObject mDarken;
    private SpriteRenderer mSprite;
    private bool mFading = false;
    private float mTicker;
    private float mStartAlpha;
    private float mEndAlpha;
    private bool mEnding = false;

    public TutorialHighlightAction(string args)
    {
        string[] indices = args.Split(';');
        for (int i = 0; i < indices.Length; i++)
        {
            // Text that doesn't parse becomes -1 and is skipped, so "3;x;7" gives [3, 7].
            int index = Utils.StringToInt(indices[i], -1);
            if (index >= 0)
            {
                Highlights.Add(index);
            }
        }
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();
        mEnding = false;
        DialogManager.Instance.Hide("GameHUD");
        Game.Instance.Tutorials.GameHUDHidden = true;
        Game.Instance.Tutorials.HighlightActive = true;
        Game.Instance.Tutorials.CurrentHighlight = this;

        mDarken = GameUtils.CreateDarkenAt750();
        mSprite = mDarken.GetComponent<SpriteRenderer>();
        SetHighlights(true);
        Fade(0f, 0.75f);
        return true;
    }

    public override void ActiveUpdate()
    {
        if (!mFading)
        {
            return;
        }
        mTicker += Time.deltaTime;
        // Every fade takes 0.4 s. After 0.2 s t is 0.5, so a fade-in from 0 to 0.75 is at alpha
        // 0.375.
        float t = Mathf.Clamp01(mTicker / 0.4f);
        mSprite.color = new Color(0f, 0f, 0f, Mathf.Lerp(mStartAlpha, mEndAlpha, t));
        if (t >= 1f)
        {
            mFading = false;
            // Only the closing fade finishes the action; the opening fade just stops.
            if (mEnding)
            {
                Finish();
            }
        }
    }

    public override void End()
    {
        // Ignores a second End while the fade-out runs, and any End after Finish has completed the
        // action.
        if (mEnding || Complete)
        {
            return;
        }
        mEnding = true;
        SetHighlights(false);
        // With no overlay sprite there is nothing to fade, so the action finishes at once.
        if (mSprite == null)
        {
            Finish();
            return;
        }
        Fade(mSprite.color.a, 0f);
    }

    void Finish()
    {
        Game.Instance.Tutorials.HighlightActive = false;
        // Clears the shared slot only if no other highlight has taken it since.
        if (Game.Instance.Tutorials.CurrentHighlight == this)
        {
            Game.Instance.Tutorials.CurrentHighlight = null;
        }
        if (mDarken != null)
        {
            GameObject.Destroy(mDarken);
        }
        base.End();
    }

    void Fade(float from, float to)
    {
        mStartAlpha = from;
        mEndAlpha = to;
        mTicker = 0f;
        mFading = true;
        // Applies the start alpha at once, so the overlay doesn't show its old alpha until the
        // first ActiveUpdate.
        mSprite.color = new Color(0f, 0f, 0f, from);
    }

    void SetHighlights(bool on)
    {
        for (int i = 0; i < Highlights.Count; i++)
        {
            GameTile tile = Globals.Grid.GetGameTileAt(Highlights[i]);
            if (tile != null)
            {
                tile.Highlight(on);
            }
            ObstacleTile obstacle = Globals.Grid.GetObstacleTileAt(Highlights[i]);
            if (obstacle != null)
            {
                obstacle.Highlight(on);
            }
        }
    }

    public bool Contains(int index)
    {
        return Highlights.Contains(index);
    }
}
