/*
 * Board power-up in which the player drags a path of orthogonally adjacent highlighted tiles,
 * which the board removes once the path reaches Size tiles. TileSelect starts the path. Drag turns
 * the pointer position into a grid index and passes each new cell to EnterNewIndex, which checks
 * adjacency and then extends the path, trims it back or finalizes it. Release finalizes a full
 * path and cancels a shorter one. Each selected tile stops shaking and bobs through a
 * self-renewing tween in mBounces; a deselected tile pops back to full size and shakes again.
 * Finalizing passes the path to the board's HandleDragRemoval.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpDrag : BaseGamePowerup
{
    /// <summary>
    /// The path in selection order; while a drag is active, mCurrent equals Count - 1, since
    /// TileSelect sets it to 0 with one entry and every add or removal adjusts it by one.
    /// </summary>
    private List<int> mIndices = new List<int>();
    private int mCurrent;
    private bool mDragActive;
    private DragTileSelectEffect mEffects;

    private FXParticleSystem mParticleSystem;
    private bool mSetToDestory = false;
    /// <summary>
    /// Path length needed to finalize; it also bounds the numbered selection cues.
    /// </summary>
    private int Size = 5;

    /// <summary>
    /// Bob tween per selected tile index, killed when that tile is unselected or the path is
    /// finalized.
    /// </summary>
    private Dictionary<int, TweenSequence> mBounces = new Dictionary<int, TweenSequence>();

    private int mAudioAmbienceID = -1;
    private int mAudioSelectLoopID = -1;

    public PowerUpDrag()
    {
        this.Type = PowerUpType.PowerDrag;
        this.Available = true;
        this.mLocked = false;
        this.ID = RCRID.PowerUpDrag;
    }

    // Interface function
    public override void Activate(GameObject button)
    {
        base.Activate(button);
        Logger.Log("Activate Orthogonal Drag Power Up.");

        ActiveTiles.Clear();

        // Get indices.
        ActiveTiles = Globals.Grid.GetAllColoredIndices(true, false);
        GameUtils.FilterLockedTiles(ActiveTiles);

        if (ActiveTiles.Count > 0)
        {
            mDefaultScale = Globals.Grid.GetGameTileAt(ActiveTiles[0]).transform.localScale;
        }

        HighlightTiles();

        mCurrent = 0;
        PositionEffects();

        AudioManager.Instance.PlayCue("Audio/Cues/BoostWaterfallActivate");
        mAudioAmbienceID = AudioManager.Instance.PlayCue("Audio/Cues/BoostWaterfallAmbience");


        Signal.Send<PowerUpType>(SigType.UseBooster, Type);
    }

    public override void Cancel(System.Action endAction = null)
    {
        base.Cancel(null);
        FinishCancelAction = endAction;

        RemoveParticleSystem();
        RemoveObjects();
        RemoveAudio();

        CancelSelection();
        ResetTiles(mDefaultScale);
    }

    public override void Complete()
    {
        base.Complete();

        RemoveParticleSystem();
        RemoveObjects();
        RemoveAudio();
        ResetTiles(mDefaultScale);
    }

    public override void Drag(Vector2 delta)
    {
        if (mDragActive == false)
        {
            return;
        }

        if (mEffects != null)
        {
            // The effect follows the raw delta, while selection uses the absolute pointer position
            // below.
            mEffects.UpdateTouch(delta);
        }

        Vector3 worldPos = CameraManager.Instance.GetCamera(Layers.Game).ScreenToWorldPoint(InputManager.Instance.InputPosition);
        int index = Globals.Grid.GetIndexAt(worldPos);
        // Staying inside the cell of the last path entry does nothing; only entering a different
        // cell is processed.
        if (index != mIndices[mCurrent])
        {
            EnterNewIndex(index);
        }
    }

    public override void Release(Vector2 pos)
    {
        if (mDragActive == false)
        {
            return;
        }

        // Releasing with fewer tiles cancels; e.g. a 3-tile path pops all three back and clears.
        if (mIndices.Count == Size)
        {
            FinalizeSelection();
        }
        else
        {
            CancelSelection();
        }

    }

    public override void TileSelect(GameTile tile)
    {
        if (!IsActiveTile(tile.Index))
        {
            Logger.Log("Invalid selection");
            return;
        }

        // Each new touch starts a fresh one-tile path.
        mIndices.Clear();
        mIndices.Add(tile.Index);
        mCurrent = 0;

        mDragActive = true;
        InitTileSelection(tile.Index);
    }

    // Visual Effects
    private void PositionEffects()
    {
        mSetToDestory = false;

        if (mParticleSystem != null)
        {
            iTween.StopByName("FogSlideDown01");
            iTween.StopByName("FogSlideDown02");
            mParticleSystem.Emitter(true);
        }
        else
        {
            var effect = ResourceManager.Create("FX_Waterfall_ScreenMist");
            mParticleSystem = effect.GetComponent<FXParticleSystem>();
        }

        // Put them in the right spot
        var pos = CameraManager.Instance.ViewToWorldPos(new Vector2(0.5f, 0.5f), Layers.Game);
        pos.z = 10;
        mParticleSystem.transform.position = pos;

        // Top mist
        var obj = mParticleSystem.Particles[7].gameObject;
        pos = CameraManager.Instance.ViewToWorldPos(new Vector2(0.5f, 1.0f), Layers.UI);
        pos.z = 10.0f;
        obj.transform.position = pos;

        // Inner Mist
        obj = mParticleSystem.Particles[1].gameObject;
        pos = obj.transform.localPosition;
        pos.y = 0.0f;
        obj.transform.localPosition = pos;

        obj = mParticleSystem.Particles[2].gameObject;
        pos = obj.transform.localPosition;
        pos.y = 0.0f;
        obj.transform.localPosition = pos;
    }

    private void EnterNewIndex(int index)
    {
        int current = mIndices[mIndices.Count - 1];
        int delta = current - index;
        // Horizontal steps must stay in one row; e.g. with Width 8, going from 15 to 16 gives
        // delta -1 but rows 1 and 2, so it cancels, while 15 to 23 gives delta -8 and is accepted
        // as a vertical step.
        bool sameRow = current / Globals.Grid.Width == index / Globals.Grid.Width;
        if (((delta != 1 && delta != -1) || !sameRow) && delta != Globals.Grid.Width && delta != -Globals.Grid.Width)
        {
            CancelSelection();
            return;
        }

        // The index is range-checked only after adjacency, then the tile must be one of the
        // highlighted candidates.
        if (!Globals.Grid.IsValid(index))
        {
            CancelSelection();
            return;
        }

        var tile = Globals.Grid.GetGameTileAt(index);
        if (!IsActiveTile(tile.Index))
        {
            CancelSelection();
            return;
        }

        if (mIndices.Contains(index))
        {
            // Backtracking onto an earlier cell trims everything after it; e.g. path 10, 11, 12
            // with the pointer back on 11 removes 12.
            RemoveIndicesAfter(index);            
        }
        else if (mIndices.Count == Size)
        {
            // Entering a new cell with a full path finalizes at once, without adding that cell.
            FinalizeSelection();
        }
        else
        {
            mIndices.Add(index);
            mCurrent++;
            PlayTileSelection(index);            
        }
    }

    private void RemoveIndicesAfter(int index)
    {
        // Walks back from the end, unselecting each entry until it meets the given index, which
        // stays in the path.
        for (int i = mIndices.Count - 1; i >= 0; i--)
        {
            if (mIndices[i] == index)
            {
                break;
            }

            PlayUnselect(mIndices[i]);
            mIndices.RemoveAt(i);
            mCurrent--;
        }

        Print();
    }

    private void FinalizeSelection()
    {
        // Clearing the flag makes later Drag and Release calls return early.
        mDragActive = false;
        PlayFinalizeSelection();
        TelemetryManager.ProcessUsePowerup(PowerUpType.PowerDrag);
    }

    private void CancelSelection()
    {
        mDragActive = false;
        PlayCancelSelection();
        // Popping tiles back uses the current path, so it is cleared only afterwards.
        mCurrent = 0;
        mIndices.Clear();
    }

    // Visual Effects
    private void InitTileSelection(int i_index)
    {
        Logger.Log("Play Initial Selection: " + i_index);

        // The shake is stopped so it and the bob do not drive the same tile together.
        StopShake(i_index);
        if (mEffects == null)
        {
            GameObject obj = ResourceManager.Create("DragTileSelectEffect");
            mEffects = obj.GetComponent<DragTileSelectEffect>();
        }

        mEffects.Initialize(i_index);

        if (Globals.Grid.GetGameTileAt(i_index) != null)
        {
            mBounces.Add(i_index, CreateBobSequence(i_index));
        }

        // mCurrent is 0 here, so the first numbered selection cue plays; the loop cue runs until
        // cancel or RemoveAudio.
        PlaySelectionAudio(mCurrent);	
        mAudioSelectLoopID = AudioManager.Instance.PlayCue("Audio/Cues/BoostWaterfallSelectLoop");
    }

    private void PlayTileSelection(int i_index)
    {
        StopShake(i_index);
        mEffects.UpdateEffects(i_index);

        if (Globals.Grid.GetGameTileAt(i_index) != null)
        {
            mBounces.Add(i_index, CreateBobSequence(i_index));
        }

        PlaySelectionAudio(mCurrent);
    }

    private void PlayUnselect(int index)
    {
        // Shaking restarts because the tile is a candidate again.
        mEffects.UnSelect(index);
        StartShake(Globals.Grid.GetGameTileAt(index));

        GameTile tile = Globals.Grid.GetGameTileAt(index);
        if(tile == null)
        {
            return;
        }

        if (mBounces.ContainsKey(index))
        {
            mBounces[index].ForceKill();
            mBounces.Remove(index);
        }

        // Pops the tile back to full grid size over 0.2 s after its bob is killed.
        var sequence = Tween.CreateSequence("Pop", tile.gameObject);
        float size = Game.Instance.InnerGridDimensions.x;
        sequence.AddClip(Tween.ScaleTo(Vector3.one * size, 0.2f, EaseType.EaseOutCubic));
        sequence.Play();
    }

    private void PlaySelectionAudio(int selectionIndex)
    {
        // Path position maps to cue number by adding one: positions 0 to 4 give cues 1 to 5, and
        // anything outside that plays nothing.
        int cueIndex = selectionIndex + 1;
        if(cueIndex >= 1 && cueIndex <= Size)
        {
            string cueName = "Audio/Cues/BoostWaterfallSelect" + cueIndex;
            AudioManager.Instance.PlayCue(cueName);
        }
    }

    private void PlayFinalizeSelection()
    {
        mEffects.Cancel();

        foreach (KeyValuePair<int, TweenSequence> pair in mBounces)
        {
            pair.Value.ForceKill();
        }

        mBounces.Clear();
        AudioManager.Instance.PlayCue("Audio/Cues/BoostWaterfallBurst");

        // The board receives the path and this power-up; the path is cleared after the call
        // returns.
        Game.Instance.CurrentLevel.Board.HandleDragRemoval(mIndices, this);
        mIndices.Clear();
    }

    private void PlayCancelSelection()
    {
        if (mEffects != null)
        {
            mEffects.Cancel();
        }

        // Every tile in the path is unselected, restoring its size and shake; on an empty path
        // nothing happens.
        for (int i = 0; i < mIndices.Count; i++)
        {
            PlayUnselect(mIndices[i]);
        }

        if(mAudioSelectLoopID > 0)
        {
            AudioManager.Instance.StopCue(mAudioSelectLoopID);
            mAudioSelectLoopID = -1;
        }
    }

    /// <summary>
    /// Returns null for an index without a game tile. The bob shrinks the tile to 0.75 of grid size
    /// over 0.75 s, grows it back and ping-pongs 10 times. On completion it replaces its own
    /// mBounces entry with a new bob, so it repeats while the index is still registered.
    /// </summary>
    private TweenSequence CreateBobSequence(int i_index)
    {
        var tile = Globals.Grid.GetGameTileAt(i_index);
        if (tile == null)
        {
            return null;
        }

        float size = Game.Instance.InnerGridDimensions.x;
        var sequence = Tween.CreateSequence("Pop", tile.gameObject, () =>
        {
            if (mBounces.ContainsKey(i_index))
            {
                mBounces.Remove(i_index);
                mBounces.Add(i_index, CreateBobSequence(i_index));
            }
        });
        sequence.AddClip(Tween.ScaleTo(Vector3.one * size * 0.75f, 0.75f, EaseType.EaseInOutQuad));
        sequence.AddClip(Tween.ScaleTo(Vector3.one * size, 0.75f, EaseType.EaseInOutQuad));
        sequence.PingPong(10);
        sequence.Play();
        return sequence;
    }

    private void RemoveParticleSystem()
    {
        // Stops emission, slides particles 1 and 2 down 5 units over 3 s, then destroys the system
        // after 3 s unless PositionEffects has reactivated it.
        mParticleSystem.Emitter(false);
        mSetToDestory = true;
        Vector3 pos;

        // Left Front
        var trans = mParticleSystem.Particles[1].gameObject;
        pos = trans.transform.position;
        pos.y -= 5.0f;
        iTween.MoveTo(trans, iTween.Hash("name", "FogSlideDown01", "position", pos, "time", 3.0f, "delay", 0, "easeType", iTween.EaseType.easeInOutCubic, "islocal", false));

        // center Front
        trans = mParticleSystem.Particles[2].gameObject;
        pos = trans.transform.position;
        pos.y -= 5.0f;
        iTween.MoveTo(trans, iTween.Hash("name", "FogSlideDown02", "position", pos, "time", 3.0f, "delay", 0, "easeType", iTween.EaseType.easeInOutCubic, "islocal", false));

        Wait.For(3.0f, () =>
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

    private void RemoveAudio()
    {
        // Both cues are stopped only when their IDs are above zero and are then reset to -1, so a
        // second call does nothing.
        if(mAudioAmbienceID > 0)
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

    // Helper function
    private void Print()
    {
        // Logs the path as a comma list, e.g. "10, 11, 12, ".
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < mIndices.Count; i++)
        {
            builder.Append(mIndices[i] + ", ");
        }
        Logger.Log(builder.ToString());
    }
}
