/*
 * Dims the board and highlights every game tile and obstacle at tiles of the given types, as one
 * tutorial step. Start collects the matching indices, hides the game HUD and begins fading in a
 * darken overlay. ActiveUpdate drives the fade each frame and calls EndAction when the fade
 * completes. End removes the highlights and starts a reverse fade. Only when that fade finishes
 * does Ended destroy the overlay and complete the action through base.End.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialNormalTileHighlightAction : BaseAction
{
    List<GameTileType> HighlightTypes;
    List<int> Highlights;

    private GameObject mDarken;
    private SpriteRenderer mSprite;
    /// <summary>
    /// True while a fade runs; EndAction is the callback for the current fade.
    /// </summary>
    private bool PlayDarken = false;
    private float mTime;
    private float mTicker;
    private float startAlpha;
    private float endAlpha;
    private System.Action EndAction;

    public TutorialNormalTileHighlightAction(List<GameTileType> boostTypes)
    {
        HighlightTypes = boostTypes;

        Initialize();
    }

    public override void Initialize()
    {

    }

    public override void ActiveUpdate()
    {
        if(!PlayDarken)
        {
            return;
        }
        // For example, fading in over 0.6 s, at mTicker 0.3 the percent is 0.5 and alpha is 0.75 ×
        // 0.5 = 0.375. Once mTicker reaches mTime, the exact end alpha is set and the callback
        // runs.
        mTicker += Time.deltaTime;
        if(mTicker >= mTime)
        {
            PlayDarken = false;
            mSprite.color = new Color(0f, 0f, 0f, endAlpha);
            EndAction();
            return;
        }
        float percent = mTicker / mTime;
        float diff = endAlpha - startAlpha;
        float val = (diff * percent) + startAlpha;
        mSprite.color = new Color(0f, 0f, 0f, val);
    }

    public override bool Start()
    {
        base.Start();
        DialogManager.Instance.Hide("GameHUD");
        // This flag lets the manager show the HUD again when the tutorial goes inactive.
        Game.Instance.Tutorials.GameHUDHidden = true;
        mDarken = GameUtils.CreateDarkenAt750();
        mSprite = mDarken.GetComponent<SpriteRenderer>();
        mSprite.color = new Color(0f, 0f, 0f, 0f);
        Game.Instance.Tutorials.HighlightActive = true;
        Highlights = new List<int>();
        // Indices of all listed types go into one list, which Contains searches and End
        // unhighlights.
        for(int i = 0; i < HighlightTypes.Count; i++)
        {
            Highlights.AddRange(Globals.Grid.GetIndicesOfGameTileType(HighlightTypes[i]));
        }
        for(int i = 0; i < Highlights.Count; i++)
        {
            GameTile tile = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(Highlights[i]);
            if(tile != null)
            {
                tile.Highlight(true);
            }
            ObstacleTile obstacle = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(Highlights[i]);
            if(obstacle != null)
            {
                obstacle.Highlight(true);
            }
        }

        mTime = 0.6f;
        mTicker = 0f;
        startAlpha = 0f;
        endAlpha = 0.75f;
        PlayDarken = true;
        EndAction = Started;

        return true;
    }

    public void UpdateDarken(float f)
    {
        mSprite.color = new Color(0f, 0f, 0f, f);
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
    /// Completion is deferred: base.End runs from Ended, after the 0.3 s fade back to transparent.
    /// </summary>
    public override void End()
    {
        for(int i = 0; i < Highlights.Count; i++)
        {
            GameTile tile = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(Highlights[i]);
            if(tile != null)
            {
                tile.Highlight(false);
            }
            ObstacleTile obstacle = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(Highlights[i]);
            if(obstacle != null)
            {
                obstacle.Highlight(false);
            }
        }
        mTime = 0.3f;
        mTicker = 0f;
        startAlpha = 0.75f;
        endAlpha = 0f;
        PlayDarken = true;
        EndAction = Ended;
    }

    public bool Contains(int index)
    {
        for(int i = 0; i < Highlights.Count; i++)
        {
            if(Highlights[i] == index)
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
