/*
 * Runs a tutorial step that dims the board with a darken sprite and highlights the game or
 * obstacle tile at every index the grid reports for the requested boost types. Start hides the
 * game HUD, gathers the indices, highlights the tiles and begins a 0.6 s fade to 0.75 alpha.
 * ActiveUpdate drives that fade and any fade started later by End. End removes the highlights and
 * fades back to zero over 0.3 s, and only when that fade finishes does Ended destroy the sprite
 * and call the base End.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TutorialTileHighlightAction : BaseAction
{
    private List<BoostType> HighlightTypes;
    /// <summary>
    /// Filled in Start and null until then, so End and Contains need Start to have run first.
    /// </summary>
    private List<int> Highlights;

    private GameObject mDarken;
    private SpriteRenderer mSprite;
    private bool PlayDarken;
    private float mTime;
    private float mTicker;
    private float startAlpha;
    private float endAlpha;
    /// <summary>
    /// Called once when the current fade completes: Started after the fade in, Ended after the fade
    /// out.
    /// </summary>
    private System.Action EndAction;

    public TutorialTileHighlightAction(List<BoostType> boostTypes)
    {
        HighlightTypes = boostTypes;
        Initialize();
    }

    public override void Initialize()
    {
    }

    public override void ActiveUpdate()
    {
        if (PlayDarken == false)
            return;

        mTicker += Time.deltaTime;
        if (mTicker >= mTime)
        {
            // Clears the flag before the callback and snaps alpha to the target, so a frame that
            // overshoots mTime still lands exactly on endAlpha.
            PlayDarken = false;
            mSprite.color = new Color(0.0f, 0.0f, 0.0f, endAlpha);
            EndAction();
        }
        else
        {
            // Linear blend: with mTime 0.6 and mTicker 0.3, t is 0.5 and alpha is 0.375, halfway
            // between 0 and 0.75.
            float t = mTicker / mTime;
            float d = endAlpha - startAlpha;
            float a = d * t + startAlpha;
            mSprite.color = new Color(0.0f, 0.0f, 0.0f, a);
        }
    }

    public override bool Start()
    {
        base.Start();

        // Make sure to hide the game HUD
        DialogManager.Instance.Hide("GameHUD");
        Game.Instance.Tutorials.GameHUDHidden = true;

        mDarken = GameUtils.CreateDarkenAt750();
        mSprite = mDarken.GetComponent<SpriteRenderer>();
        mSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        Game.Instance.Tutorials.HighlightActive = true;
        Highlights = new List<int>();

        for (int i = 0; i < HighlightTypes.Count; ++i)
        {
            // Indices come from Globals.Grid and are used below to look up tiles on the current
            // level's board grid.
            Highlights.AddRange(Globals.Grid.GetIndicesOfBoostType(HighlightTypes[i]));
        }

        for (int i = 0; i < Highlights.Count; ++i)
        {
            GameTile gameTile = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(Highlights[i]);
            if (gameTile != null)
                gameTile.Highlight(true);

            ObstacleTile obstacleTile = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(Highlights[i]);
            if (obstacleTile != null)
                obstacleTile.Highlight(true);
        }

        mTime = 0.6f;
        mTicker = 0.0f;
        startAlpha = 0.0f;
        endAlpha = 0.75f;
        PlayDarken = true;
        EndAction = Started;

        return true;
    }

    /// <summary>
    /// Sets alpha directly without touching the timer, so a running fade overwrites it on the next
    /// ActiveUpdate.
    /// </summary>
    public void UpdateDarken(float f)
    {
        mSprite.color = new Color(0.0f, 0.0f, 0.0f, f);
    }

    public void Started()
    {
    }

    public void Ended()
    {
        Game.Instance.Tutorials.HighlightActive = false;

        GameObject.Destroy(mDarken);
        base.End();
    }

    /// <summary>
    /// Does not call base.End here; the fade-out runs through ActiveUpdate, and Ended finishes the
    /// action 0.3 s later.
    /// </summary>
    public override void End()
    {
        for (int i = 0; i < Highlights.Count; ++i)
        {
            GameTile gameTile = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(Highlights[i]);
            if (gameTile != null)
                gameTile.Highlight(false);

            ObstacleTile obstacleTile = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(Highlights[i]);
            if (obstacleTile != null)
                obstacleTile.Highlight(false);
        }

        mTime = 0.3f;
        mTicker = 0.0f;
        startAlpha = 0.75f;
        endAlpha = 0.0f;
        PlayDarken = true;
        EndAction = Ended;
    }

    /// <summary>
    /// Linear scan over the collected indices; returns false when none match.
    /// </summary>
    public bool Contains(int index)
    {
        for (int i = 0; i < Highlights.Count; ++i)
        {
            if (Highlights[i] == index)
            {
                return true;
            }
        }
        return false;
    }

    public override bool CanStart()
    {
        return true;
    }
}
