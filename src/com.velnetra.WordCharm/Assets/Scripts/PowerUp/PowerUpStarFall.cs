/*
 * In-game star fall powerup. On activation it highlights every selectable colored tile, darkens
 * the screen behind a sky effect and starts looping ambience. The first valid tile the player
 * picks gets a single-tile star fall, and then the powerup completes. Complete and Cancel run the
 * same teardown: they fade the sky, retire the particle system, stop the audio and restore tile
 * scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerUpStarFall : BaseGamePowerup
{
    private int mAmbienceAudioID = -1;
    private FXParticleSystem mParticleSystem = null;
    private SpriteRenderer mSpriteRendererSky = null;
    /// <summary>
    /// Set when the sky effect is scheduled for destruction. FadeInSky clears it, so a reactivation
    /// within the half-second delay keeps and reuses the same object.
    /// </summary>
    private bool mSetToDestory = false;

    public PowerUpStarFall() : base()
    {
        Type = PowerUpType.PowerStar;
        Available = true;
        mLocked = false;
        ID = RCRID.PowerUpStar;
    }

    public override void Activate(GameObject button)
    {
        base.Activate(button);

        Logger.Log("Activate Star Fall Power Up.", LogType.Log, LogTag.Default);

        ActiveTiles.Clear();
        ActiveTiles = Globals.Grid.GetAllColoredIndices(true, false);
        GameUtils.FilterLockedTiles(ActiveTiles);

        // The first tile's scale is taken as the default that ResetTiles restores after
        // highlighting.
        if (ActiveTiles.Count > 0)
            mDefaultScale = Globals.Grid.GetGameTileAt(ActiveTiles[0]).transform.localScale;

        HighlightTiles();
        FadeInSky();

        AudioManager.Instance.PlayCue("Audio/Cues/BoostStarfallActivate");
        // The ambience ID is kept so RemoveAudio can stop that looping cue; -1 means there is
        // none.
        mAmbienceAudioID = AudioManager.Instance.PlayCue("Audio/Cues/BoostStarfallAmbience");
        Signal.Send<PowerUpType>(SigType.UseBooster, Type);
    }

    public override void TileSelect(GameTile tile)
    {
        // Taps outside the highlighted set are ignored and the powerup stays active.
        if(!IsActiveTile(tile.Index))
        {
            Logger.Log("Invalid selection", LogType.Log, LogTag.Default);
            return;
        }

        TelemetryManager.ProcessUsePowerup(PowerUpType.PowerStar);
        FinishHighlight();

        // Do StarFall
        List<GameTile> thinner = new List<GameTile>();
        thinner.Add(tile);

        Game.Instance.CurrentLevel.Board.HandleStarFall(thinner);
        AudioManager.Instance.PlayCue("Audio/Cues/BoostStarfallSelect");

        Complete();
    }

    public override void Cancel(System.Action endAction = null)
    {
        // base.Cancel gets no action, and endAction is stored afterwards in FinishCancelAction.
        base.Cancel();

        FinishCancelAction = endAction;

        FadeOutSky();
        RemoveParticleSystem();
        RemoveAudio();
        RemoveObjects();
        ResetTiles(mDefaultScale);
    }

    public override void Complete()
    {
        base.Complete();

        FadeOutSky();
        RemoveParticleSystem();
        RemoveAudio();
        RemoveObjects();
        ResetTiles(mDefaultScale);
    }

    private void FadeInSky()
    {
        mSetToDestory = false;

        if(mParticleSystem != null)
        {
            mParticleSystem.Emitter(true);
        }
        else
        {
            mParticleSystem = ResourceManager.Create("FX_Starfall_Sky").GetComponent<FXParticleSystem>();
        }

        // Centred on the Game camera's viewport at z = 10.
        Vector3 posWS = CameraManager.Instance.ViewToWorldPos(new Vector2(0.5f, 0.5f), "Game");
        posWS.z = 10;
        mParticleSystem.transform.position = posWS;
        mSpriteRendererSky = mParticleSystem.GetComponentInChildren<SpriteRenderer>();
        // Starts fully transparent; the tween then passes values to SkyIn, which uses them as the
        // sky's alpha.
        SkyOut(0.0f);

        var animation  = Tween.CreateComp("DarkenSky")
                              .AddSequence(mSpriteRendererSky.gameObject);
        animation.AddClip(Tween.OnUpdate(SkyIn, 0.25f
                                          ,  EaseType.Linear, 0)).Play();

    }

    private void FadeOutSky()
    {
        var animation = Tween.CreateComp("LightenSky")
                              .AddSequence(mSpriteRendererSky.gameObject);
        animation.AddClip(Tween.OnUpdate(SkyOut, 0.5f
                                          , EaseType.Linear, 0)).Play();
    }

    private void SkyIn(float i_val)
    {
        mSpriteRendererSky.color = new Color(0, 0, 0, i_val);
    }

    private void SkyOut(float i_val)
    {
        mSpriteRendererSky.color = new Color(0, 0, 0, 0);
    }

    private void RemoveParticleSystem()
    {
        // Emission stops now, and the object is destroyed half a second later unless FadeInSky has
        // reset mSetToDestory in the meantime.
        mParticleSystem.Emitter(false);
        mSetToDestory = true;
        Wait.For(0.5f, () =>
        {
            if(mSetToDestory)
            {
                if (mParticleSystem != null)
                {
                    Game.Instance.RemoveRemoveableObject(mParticleSystem.gameObject);
                    MonoBehaviour.Destroy(mParticleSystem.gameObject);
                    mParticleSystem = null;
                }
            }
        });
    }

    private void RemoveAudio()
    {
        // Only a positive ID is stopped, and it goes back to -1 so a second call does nothing.
        if(mAmbienceAudioID > 0)
        {
            AudioManager.Instance.StopCue(mAmbienceAudioID);
            mAmbienceAudioID = -1;
        }
    }

}
