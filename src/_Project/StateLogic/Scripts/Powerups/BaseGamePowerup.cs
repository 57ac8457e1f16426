/*
 * Shared machinery for board power-ups that dim the screen, highlight a set of tile indices and
 * shake those tiles while the player chooses. A subclass's Activate fills ActiveTiles and calls
 * HighlightTiles, which fades in the darken sprite and starts per-tile shake sequences keyed by
 * tile index in ActiveSequences. When the fade-in ends, the activation lock is cleared.
 * FinishHighlight fades the overlay out, unhighlights and forgets the tiles, destroys the overlay
 * and then runs FinishCancel. FinishCancel releases the lock, resumes the speed-mode timer and
 * fires any one-shot callback. Subclasses call RemoveObjects from Complete and Cancel to tear all
 * of this down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseGamePowerup : BasePowerUp
{
    // Effects
    public Dictionary<int, TweenSequence> ActiveSequences = new Dictionary<int, TweenSequence>();
    /// <summary>
    /// Indices the player may pick, tested by IsActiveTile; FinishHighlight clears it after
    /// unhighlighting each one.
    /// </summary>
    public List<int> ActiveTiles = new List<int>();
    public List<int> ActiveObstacles = new List<int>();
    /// <summary>
    /// Created lazily by HighlightTiles and destroyed at the end of FinishHighlight's fade; Unity's
    /// null comparison treats the destroyed sprite as null, so the next HighlightTiles builds a new
    /// one.
    /// </summary>
    protected SpriteRenderer mDarken;

    // Button Info
    protected GameObject mButton;
    protected PowerButtonHighlight mHighlight;
    protected Vector3 mDefaultScale;
    /// <summary>
    /// True only between HighlightTiles and FinishHighlight, so RemoveObjects starts a fade-out
    /// only when none has run yet.
    /// </summary>
    private bool mHighlightActive = false;

    // Interface Override
    protected Action FinishCancelAction;
    public bool ButtonActive = false;

    // Activate, bring in power up and killer timer
    public virtual void Activate(GameObject i_button)
    {
        base.Activate();
        // In speed mode the level timer is paused for as long as the booster is in use;
        // FinishCancel resumes it.
        if (Game.Instance.CurrentLevel.Data.Mode == LevelModeType.Speed)
        {
            Game.Instance.CurrentLevel.BoosterPauseTimer = true;
        }
        // The lock stays set until the overlay's fade-in completes (FinishActivation) or the
        // power-up finishes (FinishCancel).
        Game.Instance.PowerUps.ActivationLock = true;
    }

    public virtual void ActivateButton(GameObject i_button)
    {
        // The button stays set with ButtonActive true until RemoveObjects clears the flag and
        // terminates the highlight effect.
        mButton = i_button;

        // Show ui Effect
        GameObject btn_fx = ResourceManager.Create("PowerButtonHighlight");
        mHighlight = btn_fx.GetComponent<PowerButtonHighlight>();
        mHighlight.Initialize(i_button.transform.position, Type);
        AudioManager.Instance.PlayCue("Audio/Cues/BoostSelect");

        ButtonActive = true;
    }

    public void FinishHighlight()
    {
        mHighlightActive = false;
        // The completion callback runs only after the 0.5 s fade-out, so tiles stay highlighted
        // and the lock stays held until the overlay is gone.
        var darken = Tween.CreateComp("Darken").AddSequence(mDarken.gameObject, () =>
        {
            string state = Game.Instance.PowerUps.State;
            for (int i = 0; i < ActiveTiles.Count; i++)
            {
                var tile = Globals.Grid.GetGameTileAt(ActiveTiles[i]);
                if (tile != null)
                {
                    // Both the game tile and the obstacle at each index are unhighlighted,
                    // matching either branch HighlightTiles may have taken.
                    tile.Highlight(false);
                }

                var obstacle = Globals.Grid.GetObstacleTileAt(ActiveTiles[i]);
                if (obstacle != null)
                {
                    obstacle.Highlight(false);
                }
            }
            ActiveTiles.Clear();
            UnityEngine.Object.Destroy(mDarken.gameObject);
            // Running FinishCancel last means the lock release and callback happen after the
            // overlay is destroyed.
            FinishCancel();
        });
        // FadeOut maps the tween value 0..1 to alpha 0.4..0; for example, 0.5 gives 0.2.
        darken.AddClip(Tween.OnUpdate(FadeOut, 0.5f));
        darken.Play();

        // Shakes are wrapped up at once rather than after the fade.
        foreach (var sequence in ActiveSequences.Values)
        {
            sequence.WrapUp();
        }
        ActiveSequences.Clear();
    }

    protected void FinishCancel()
    {
        Game.Instance.PowerUps.ActivationLock = false;
        if (Game.Instance.CurrentLevel.Data.Mode == LevelModeType.Speed)
        {
            Game.Instance.CurrentLevel.BoosterPauseTimer = false;
        }

        if(FinishCancelAction != null)
        {
            FinishCancelAction();
            // Cleared after the call so a later FinishCancel cannot run the same callback twice.
            FinishCancelAction = null;
        }
    }

    protected void RemoveObjects()
    {

        // Teardown order: stop the button state, wrap up shakes, remove the button effect, then
        // fade out the overlay if it is still up.
        ButtonActive = false;

        // Effects
        if (ActiveSequences.Count > 0)
        {
            foreach (var sequence in ActiveSequences.Values)
            {
                sequence.WrapUp();
            }
            ActiveSequences.Clear();
        }

        if (mHighlight != null)
        {
            mHighlight.Terminate();
            mHighlight = null;
        }

        // After a tile pick, TileSelect has already called FinishHighlight, so this flag is false
        // and no second fade starts.
        if (mHighlightActive)
        {
            FinishHighlight();
        }
    }

    protected bool IsActiveTile(int index)
    {
        // Linear scan of ActiveTiles; an empty list makes every index invalid.
        for (int i = 0; i < ActiveTiles.Count; i++)
        {
            if (ActiveTiles[i] == index)
            {
                return true;
            }
        }
        return false;
    }

    protected void HighlightTiles()
    {
        mHighlightActive = true;

        // Show Active Tiles
        if (mDarken == null)
        {
            var obj = GameUtils.CreateDarkenAt750();
            mDarken = obj.GetComponent<SpriteRenderer>();
        }
        else
        {
            // On reuse, FadeOut(0) sets alpha to the full 0.4 before the fade-in tween drives it
            // from 0.
            FadeOut(0.0f);
        }

        // FinishActivation runs when this 0.25 s fade-in ends, releasing the activation lock.
        var sequence = Tween.CreateComp("Darken").AddSequence(mDarken.gameObject, FinishActivation);
        sequence.AddClip(Tween.OnUpdate(FadeIn, 0.25f)).Play();

        for(int i = 0; i < ActiveTiles.Count; i++)
        {
            var tile = Globals.Grid.GetGameTileAt(ActiveTiles[i]);
            var obstacle = Globals.Grid.GetObstacleTileAt(ActiveTiles[i]);
            // A game tile wins over an obstacle at the same index; only game tiles get a shake.
            if (tile != null)
            {
                tile.Highlight(true);
                StartShake(tile);
            }
            else if (obstacle != null)
            {
                obstacle.Highlight(true);
            }
        }
    }

    public void FinishActivation()
    {
        Game.Instance.PowerUps.ActivationLock = false;
    }

    // Visual effects
    protected void FadeIn(float val)
    {
        // Alpha rises linearly to 0.4, e.g. val 0.5 gives 0.2.
        mDarken.color = new Color(0.0f, 0.0f, 0.0f, val * 0.4f);
    }

    protected void FadeOut(float val)
    {
        mDarken.color = new Color(0.0f, 0.0f, 0.0f, 0.4f - val * 0.4f);
    }

    protected void StartShake(GameTile tile)
    {
        // Killing the old sequence before Add avoids a duplicate-key exception when a tile is
        // shaken again.
        if (ActiveSequences.ContainsKey(tile.Index))
        {
            ActiveSequences[tile.Index].ForceKill();
            ActiveSequences.Remove(tile.Index);
        }

        var sequence = Tween.CreateComp("ShakeTile" + tile.Index).AddSequence(tile.gameObject);
        sequence.AddClip(Tween.Shake(10.0f, new Vector3(0.025f, 0.025f, 0f), 3.0f));
        ActiveSequences.Add(tile.Index, sequence);
        sequence.Play();
    }

    protected void StopShake(int index)
    {
        // No-op for an index that has no shake, e.g. one already stopped.
        if (!ActiveSequences.ContainsKey(index))
        {
            return;
        }

        ActiveSequences[index].WrapUp();
        ActiveSequences.Remove(index);
    }

    // ComponentTween helper function
    protected void ResetTiles(Vector3 i_defaultScale)
    {
        // Skipped when there are no tiles or the scale was never recorded; a never-assigned
        // Vector3 field is zero. Otherwise each tile's rotation, scale and grid position are
        // restored, undoing shakes and bobs.
        if (ActiveTiles.Count > 0 && i_defaultScale != Vector3.zero)
        {
            for (int i = 0; i < ActiveTiles.Count; i++)
            {
                GameTile tile = Globals.Grid.GetGameTileAt(ActiveTiles[i]);
                if(tile != null)
                {
                    tile.transform.rotation = Quaternion.Euler(Vector3.zero);
                    tile.transform.localScale = i_defaultScale;
                    tile.transform.position = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(tile.Index);
                }
            }
        }
    }
}
