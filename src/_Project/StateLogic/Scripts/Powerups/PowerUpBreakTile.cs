/*
 * Board power-up that lets the player destroy one highlighted colored tile. Activate gathers
 * colored indices with trapped and locked tiles removed, records a tile's scale and highlights the
 * candidates. It also brings in a rain particle effect and an ambience cue, then signals booster
 * use. TileSelect ignores tiles outside the highlight; otherwise it fades the highlight out and
 * builds an action group for the break, which also covers line clears and chain reactions when the
 * tile carries a horizontal or vertical boost. It then plays the group with a cascade at its end
 * and calls Complete. Complete and Cancel share the same teardown.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpBreakTile : BaseGamePowerup
{
    private FXParticleSystem mParticleSystem;
    /// <summary>
    /// Set by RemoveParticleSystem and cleared by PositionEffects, so reactivating within the 2 s
    /// removal delay keeps the particle system alive instead of destroying it.
    /// </summary>
    private bool mSetToDestory = false;
    /// <summary>
    /// -1 means no ambience cue is playing; RemoveAudio only stops IDs above zero.
    /// </summary>
    private int mAmbienceAudioID = -1;

    public PowerUpBreakTile()
    {
        this.Type = PowerUpType.PowerBreak;
        this.Available = true;
        this.mLocked = false;
        this.ID = RCRID.PowerUpBreak;
    }

    // Interface function
    public override void Activate(GameObject button)
    {
        base.Activate(button);
        Logger.Log("Activate Tile Break Power Up.");
        ActiveTiles.Clear();

        // Get indices.
        ActiveTiles = Globals.Grid.GetAllColoredIndices(true, false);
        // Trapped and locked tiles are dropped so they are neither highlighted nor selectable.
        GameUtils.FilterTrappedTiles(ActiveTiles);
        GameUtils.FilterLockedTiles(ActiveTiles);
        
        if (ActiveTiles.Count > 0)
        {
            // The first candidate's scale is later applied to every active tile by ResetTiles;
            // with no candidates it stays unset and ResetTiles skips.
            mDefaultScale = Globals.Grid.GetGameTileAt(ActiveTiles[0]).transform.localScale;
        }

        HighlightTiles();
        PositionEffects();

        AudioManager.Instance.PlayCue("Audio/Cues/BoostLightningActivate");		
        mAmbienceAudioID = AudioManager.Instance.PlayCue("Audio/Cues/BoostLightningAmbience");

        Signal.Send<PowerUpType>(SigType.UseBooster, Type);
    }

    public override void Complete()
    {
        base.Complete();

        RemoveObjects();
        RemoveParticleSystem();
        RemoveAudio();
        ResetTiles(mDefaultScale);
    }

    public override void Cancel(System.Action endAction = null)
    {
        base.Cancel(null);
        // Stored after base.Cancel so FinishCancel can invoke it once the overlay fade-out
        // completes.
        FinishCancelAction = endAction;

        RemoveObjects();
        RemoveParticleSystem();
        RemoveAudio();
        ResetTiles(mDefaultScale);
    }

    public override void TileSelect(GameTile tile)
    {
        if (!IsActiveTile(tile.Index))
        {
            Logger.Log("Invalid selection");
            return;
        }

        // Ends the highlight before building actions; Complete's RemoveObjects then finds no
        // active highlight and does not fade twice.
        FinishHighlight();


        TelemetryManager.ProcessUsePowerup(PowerUpType.PowerBreak);

        ActionGroup group = new ActionGroup("TileSelectPowerUp", Game.Instance.TileActions);
        ActionGetters.GetTileBreakPowerSpecialEffect(tile.Index, group);
        // Plain and letter tiles just break; horizontal and vertical boost tiles fire their line
        // clear; other boost types get only the special effect added above.
        if (tile.Boost == BoostType.None || tile.Boost == BoostType.Letter)
        {
            ActionGetters.GetTileBreakPowerActions(tile.Index, group);
        }
        else if (tile.Boost == BoostType.Horz || tile.Boost == BoostType.Vert)
        {
            var boostIndices = new List<int>();
            if (tile.Boost == BoostType.Horz)
            {
                boostIndices.AddRange(ActionGetters.GetHorzBoostAndAwardActions(tile.Index, group, new MatchAward()));
            }
            else
            {
                boostIndices.AddRange(ActionGetters.GetVertBoostAndAwardActions(tile.Index, group, new MatchAward()));
            }
            // Indices hit by the line clear feed chain-reaction handling, and the group is
            // registered with the board as an active chain action.
            ActionGetters.GetChainReactionActions(0, boostIndices);
            Game.Instance.CurrentLevel.Board.RegisterActiveChainActionCallback(group);
        }

        // Cascading waits until the whole group has played.
        group.SetCallback(() => { CascadeUtil.CascadeTiles(); });
        group.Play();

        AudioManager.Instance.PlayCue("Audio/Cues/BoostLightningStrike");
        // Complete runs immediately, without waiting for the action group.
        Complete();
    }

    // Visual Effects
    private void PositionEffects()
    {
        mSetToDestory = false;

        // Left
        if (mParticleSystem == null)
        {
            var obj = ResourceManager.Create("FX_Rain");
            mParticleSystem = obj.GetComponent<FXParticleSystem>();
        }
        else
        {
            // On reuse, a pending slide-up from the last removal is stopped and emission restarts;
            // the positioning below puts the center cloud back.
            iTween.StopByName("CloudSlideUp");
            mParticleSystem.Emitter(true);
        }

        // Particles[0] goes to the top-left corner of the UI view and Particles[1] to the top
        // center, both at z 10.
        var trans = mParticleSystem.Particles[0].gameObject;
        var pos = CameraManager.Instance.ViewToWorldPos(new Vector2(0.0f, 1f), Layers.UI);
        pos.z = 10f;
        trans.transform.position = pos;

        // Center
        trans = mParticleSystem.Particles[1].gameObject;
        pos = CameraManager.Instance.ViewToWorldPos(new Vector2(0.5f, 1f), Layers.UI);
        pos.z = 10f;
        trans.transform.position = pos;
    }

    private void RemoveParticleSystem()
    {
        // Stops emission, slides the center cloud up 5 units over 2 s, then destroys the system
        // after 2 s unless PositionEffects has reactivated it.
        mParticleSystem.Emitter(false);
        mSetToDestory = true;

        // Center
        var trans = mParticleSystem.Particles[1].gameObject;
        var pos = trans.transform.position;
        pos.y += 5.0f;
        iTween.MoveTo(trans, iTween.Hash("name", "CloudSlideUp", "position", pos, "time", 2.0f, "delay", 0, "easeType", iTween.EaseType.easeInOutCubic, "islocal", false));

        Wait.For(2.0f, () =>
        {
            if (mSetToDestory)
            {
                if (mParticleSystem != null)
                {
                    Game.Instance.RemoveRemoveableObject(mParticleSystem.gameObject);
                    UnityEngine.Object.Destroy(mParticleSystem.gameObject);
                    mParticleSystem = null;
                }
            }
        });
    }

    // audio
    private void RemoveAudio()
    {
        // Guarded so a repeated teardown does not stop a cue twice.
        if (mAmbienceAudioID > 0)
        {
            AudioManager.Instance.StopCue(mAmbienceAudioID);
            mAmbienceAudioID = -1;
        }
    }

}
