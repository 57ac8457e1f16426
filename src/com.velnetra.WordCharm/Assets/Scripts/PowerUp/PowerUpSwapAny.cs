/*
 * In-game swap powerup. The player picks a first tile, which lifts, tilts and bobs with a tornado
 * effect, and then a second tile; the board force-swaps the two and the powerup completes. Picking
 * the first tile again deselects it and lets the player start over. The background tornado, the
 * per-tile effect, two looping audio cues and the bounce tween are kept in fields so Complete and
 * Cancel can tear them down. The background effect is reused if the powerup is reactivated before
 * its delayed destruction.
 */
using UnityEngine;
using System;

public class PowerUpSwapAny : BaseGamePowerup
{
    private int mAudioAmbienceID = -1;
    private int mAudioSelectLoopID = -1;
    /// <summary>
    /// mSwapA is the lifted tile. It stays set through Complete and Cancel and is reset only by
    /// Activate or a deselect.
    /// </summary>
    private GameTile mSwapA = null;
    private GameTile mSwapB = null;
    private FXParticleSystem mParticleSystemBG = null;
    private FXParticleSystem mParticleSystemTile = null;
    private TweenSequence mTweenSequence = null;
    /// <summary>
    /// Position and sort order captured at the first selection and put back by StopAnimation.
    /// </summary>
    private Vector3 mPreAnimationPosition = new Vector3();
    private int mPreSortOrder = 0;
    private bool mSetToDestory = false;

    public PowerUpSwapAny() : base()
    {
        Type = PowerUpType.PowerSwap;
        Available = true;
        mLocked = false;
        mSwapA = null;
        mSwapB = null;
        ID = RCRID.PowerUpSwap;
    }

    public override void Activate(GameObject button)
    {
        base.Activate(button);

        Logger.Log("Activate Swap Any Power Up.", LogType.Log, LogTag.Default);

        mSwapA = null;
        mSwapB = null;

        ActiveTiles.Clear();
        ActiveTiles = Globals.Grid.GetAllColoredIndices(true, false);
        // Unlike the star fall, this also excludes trapped tiles.
        GameUtils.FilterTrappedTiles(ActiveTiles);
        GameUtils.FilterLockedTiles(ActiveTiles);

        if (ActiveTiles.Count > 0)
            mDefaultScale = Globals.Grid.GetGameTileAt(ActiveTiles[0]).transform.localScale;

        HighlightTiles();

        mSetToDestory = false;
        // Reuses the background effect while it is still alive; clearing mSetToDestory above stops
        // its pending two-second destruction.
        if (mParticleSystemBG != null)
        {
            mParticleSystemBG.Emitter(true);
        }
        else
        {
            mParticleSystemBG = ResourceManager.Create("FX_TornadoBG").GetComponent<FXParticleSystem>();
        }

        Vector3 posWS = CameraManager.Instance.ViewToWorldPos(new Vector2(0.5f, 0.5f), "Game");
        posWS.z = 10;
        mParticleSystemBG.transform.position = posWS;

        AudioManager.Instance.PlayCue("Audio/Cues/BoostWhirlwindActivate");
        mAudioAmbienceID = AudioManager.Instance.PlayCue("Audio/Cues/BoostWhirlwindAmbience");
        Signal.Send<PowerUpType>(SigType.UseBooster, Type);
    }

    public override void Complete()
    {
        base.Complete();

        RemoveObjects();
        RemoveParticleSystems();
        RemoveAudio();

        ResetTiles(mDefaultScale);
    }

    public override void Cancel(System.Action endAction = null)
    {
        base.Cancel();

        FinishCancelAction = endAction;

        RemoveObjects();

        // Undoes the tilt and releases the lifted tile, while mSwapA itself stays set until the
        // next Activate.
        if (mSwapA != null)
        {
            mSwapA.transform.rotation = Quaternion.Euler(Vector3.zero);
            Game.Instance.CurrentLevel.Board.ReleaseActiveTile(mSwapA);
        }

        RemoveParticleSystems();
        RemoveAudio();
        StopAnimation();

        ResetTiles(mDefaultScale);
    }

    public override void TileSelect(GameTile tile)
    {
        if(!IsActiveTile(tile.Index))
        {
            Logger.Log("Invalid selection", LogType.Log, LogTag.Default);
            return;
        }

        base.TileSelect(tile);

        if ( mSwapA == null)
        {
            mSwapA = tile;
            // Saved before the animation moves and re-layers the tile, so StopAnimation can
            // restore them.
            mPreAnimationPosition = tile.transform.position;
            mPreSortOrder = tile.TileSprite.sortingOrder;
            Game.Instance.CurrentLevel.Board.ActivateTileAction(null, tile);
            mParticleSystemTile = ResourceManager.Create("FX_TornadoTile").GetComponent<FXParticleSystem>();
            mParticleSystemTile.transform.position = tile.transform.position;
            StartAnimation();
            AudioManager.Instance.PlayCue("Audio/Cues/BoostWhirlwindSelect1");
            mAudioSelectLoopID = AudioManager.Instance.PlayCue("Audio/Cues/BoostWhirlwindSelectLoop");
        }
        else
        {
            // A second pick of the same tile releases it with a shake, and StopAnimation(true)
            // deselects it, so the next pick becomes the first tile again.
            if (tile.Index == mSwapA.Index)
            {
                // Bail out since they picked the same tile
                Game.Instance.CurrentLevel.Board.ReleaseActiveTile(mSwapA);
                RemoveTileParticleEffect();
                StopAnimation(true);
            }
            else
            {
                // The animation is stopped before ForceSwap, so the tile is back at its saved
                // position and sort order when the board swaps it.
                FinishHighlight();
                StopAnimation();
                mSwapB = tile;
                Game.Instance.CurrentLevel.Board.ForceSwap(mSwapA, mSwapB);
                TelemetryManager.ProcessUsePowerup(PowerUpType.PowerSwap);
                AudioManager.Instance.PlayCue("Audio/Cues/BoostWhirlwindSelect2");
                Complete();
            }

            // Either branch ends the select loop that the first pick started.
            if(mAudioSelectLoopID > 0)
            {
                AudioManager.Instance.StopCue(mAudioSelectLoopID);
                mAudioSelectLoopID = -1;
            }
        }
    }

    private void LoopAnimation()
    {
        // Runs when a bounce sequence finishes and queues another with itself as the callback, so
        // the bob repeats; once mTweenSequence is null the chain stops.
        if (mTweenSequence == null)
            return;

        mTweenSequence.ForceKill();

        mTweenSequence = Tween.CreateComp("LoopBounce")
            .AddSequence(mSwapA.gameObject, LoopAnimation);
        mTweenSequence.AddClip(Tween.MoveTo(new Vector3(0, 0.15f, 0), 0.25f, EaseType.EaseInOutQuad, 0, true));

        mTweenSequence.PingPong(100);
        mTweenSequence.Play();
    }

    private void StartAnimation()
    {
        if (mTweenSequence != null)
        {
            mTweenSequence.ForceKill();
            mTweenSequence = null;
        }

        StopShake(mSwapA.Index);
        // The raised sorting order lasts until StopAnimation puts mPreSortOrder back.
        mSwapA.TileSprite.sortingOrder = 901;

        // Lift, tilt to 45 degrees, then bob; LoopAnimation takes over when the sequence finishes.
        mTweenSequence = Tween.CreateSequence("Bounce",mSwapA.gameObject, LoopAnimation);
        mTweenSequence.AddClip(Tween.MoveTo(new Vector3(0.05f, 0.2f, 0), 0.1f, EaseType.EaseInOutQuad, 0, true));
        mTweenSequence.AddClip(Tween.RotateTo(new Vector3(0, 0, 45), 0.5f, EaseType.EaseOutBack, 0.1f));
        mTweenSequence.AddClip(Tween.MoveTo(new Vector3(0, 0.15f, 0), 1.0f, EaseType.EaseInOutQuad, 0, true).PingPong(100));
        mTweenSequence.Play();
    }

    private void StopAnimation(bool i_shake = false)
    {
        if (mTweenSequence != null)
        {
            mTweenSequence.ForceKill();
            mTweenSequence = null;
        }

        if(mSwapA != null)
        {
            // The closure captures a local because on the shake path mSwapA is cleared below,
            // before the rotate tween ends.
            GameTile tile = mSwapA;
            Action shake = null;
            if(i_shake)
            {
                shake = () => 
                {
                    tile.transform.rotation = Quaternion.Euler(Vector3.zero);
                    StartShake(tile);
                    mTweenSequence = null;
                };
            }

            // Rotation eases back to zero over half a second, while position and sort order are
            // restored at once. With i_shake, the tile's rotation is then zeroed, its idle shake
            // restarted and mTweenSequence cleared.
            mTweenSequence = Tween.CreateSequence("Rotate",mSwapA.gameObject, shake);
            mTweenSequence.AddClip(Tween.RotateTo(new Vector3(0, 0, 0), 0.5f, EaseType.EaseOutBack, 0)).Play();
            mSwapA.transform.position = mPreAnimationPosition;
            mSwapA.TileSprite.sortingOrder = mPreSortOrder;
            if(i_shake)
                mSwapA = null;
        }
    }

    private void RemoveParticleSystems()
    {
        // Flagged before scheduling, so Activate can cancel the pending destroy by clearing the
        // flag.
        mSetToDestory = true;
        if (mParticleSystemBG != null)
        {
            // The background effect gets a StopLoop animation flag and is destroyed after two
            // seconds unless reactivated; the per-tile effect is destroyed immediately.
            mParticleSystemBG.SetAnimationBool("StopLoop", true);
            Wait.For(2.0f, () =>
            {
                if (mSetToDestory)
                {
                    if (mParticleSystemBG == null)
                        return;
                    Game.Instance.RemoveRemoveableObject(mParticleSystemBG.gameObject);
                    MonoBehaviour.Destroy(mParticleSystemBG.gameObject);
                    mParticleSystemBG = null;
                }
            }); 
        }

        if(mParticleSystemTile != null)
        {
            Game.Instance.RemoveRemoveableObject(mParticleSystemTile.gameObject);
            MonoBehaviour.Destroy(mParticleSystemTile.gameObject);
            mParticleSystemTile = null;
        }
    }

    private void RemoveTileParticleEffect()
    {
        if(mParticleSystemTile != null)
        {
            Game.Instance.RemoveRemoveableObject(mParticleSystemTile.gameObject);
            MonoBehaviour.Destroy(mParticleSystemTile.gameObject);
            mParticleSystemTile = null;
        }
    }

    private void RemoveAudio()
    {
        // Each looping cue is stopped only when its ID is positive and then reset to -1, so a
        // repeated teardown stops nothing twice.
        if (mAudioAmbienceID > 0)
        {
            AudioManager.Instance.StopCue(mAudioAmbienceID);
            mAudioAmbienceID = -1;
        }

        if(mAudioSelectLoopID > 0)
        {
            AudioManager.Instance.StopCue(mAudioSelectLoopID);
            mAudioSelectLoopID = -1;
        }
    }

}
