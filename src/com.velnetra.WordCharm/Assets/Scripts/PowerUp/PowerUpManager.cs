/*
 * Holds the four in-game powerups and routes player input to whichever one is active. A named
 * state machine records the active powerup by its enum name, with "None" meaning idle.
 * GetActivePowerUp parses that name back to look the powerup up, so the input intercepts do
 * nothing while idle. Call order matters: Initialize builds the states, StartUp loads saved
 * unlocks and creates the powerups, Setup subscribes to hold-drag input and Terminate
 * unsubscribes. Pregame boosters are only queued here by type, and GetPreppedPowerUpActions builds
 * fresh instances of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PowerUpManager
{
    private BasePowerUp mCurrent = null;
    private StateMachine mStates = null;
    /// <summary>
    /// While true, ActivatePowerUp refuses every request. CancelPowerUp sets it when it cancels a
    /// live powerup, and this class never clears it.
    /// </summary>
    public bool ActivationLock = false;
    private Dictionary<PowerUpType, BasePowerUp> mPowers = new Dictionary<PowerUpType, BasePowerUp>();
    /// <summary>
    /// Unlock flags keyed by type. LoadUnlockedPowerups fills them from the save file, and
    /// UnlockPowerUp keeps them in step with it.
    /// </summary>
    private Dictionary<PowerUpType, bool> mUnlockedPowers = new Dictionary<PowerUpType, bool>();
    /// <summary>
    /// Queued pregame boosters in the order they were prepped, with no duplicates.
    /// </summary>
    private List<PowerUpType> mPreppedPregamePowers = new List<PowerUpType>();

    // ----------------------------------------------------------------------------------
    public PowerUpManager()
    {
        // The state machine exists only after Initialize, so State and the methods that go through
        // it throw a NullReferenceException before then.
        mStates = null;
    }

    // ----------------------------------------------------------------------------------
    public string State
    {
        get { return mStates.CurrentState; }
        set { mStates.ForceSetState(value); }
    }

    // ----------------------------------------------------------------------------------
    public bool IsPregamePowerupPrepped
    {
        get { return mPreppedPregamePowers.Count > 0; }
    }

    // ----------------------------------------------------------------------------------
    public void Initialize()
    {
        mCurrent = null;
        mStates = new StateMachine("PowerStates");

        // Each state is named by PowerUpType.ToString(), which is what lets GetActivePowerUp parse
        // the current state back into a type.
        mStates.CreateState("None");
        mStates.CreateState(PowerUpType.PowerBreak.ToString());
        mStates.CreateState(PowerUpType.PowerSwap.ToString());
        mStates.CreateState(PowerUpType.PowerStar.ToString());
        mStates.CreateState(PowerUpType.PowerDrag.ToString());
        mStates.CreateState(PowerUpType.SolvePowerHint.ToString());

        mStates.CreateState(PowerUpType.PGPurge.ToString());
        mStates.CreateState(PowerUpType.PGBomb.ToString());
        mStates.CreateState(PowerUpType.PGLineClear.ToString());
        mStates.CreateState(PowerUpType.PGStar.ToString());

        // Leaving None marks a powerup becoming active and entering None marks it ending; both
        // handlers have empty bodies.
        mStates.GetState("None").OnExit = this.HandleActivating;
        mStates.GetState("None").OnEnter = this.HandleDeactivating;

        mStates.Begin("None");
    }

    // ----------------------------------------------------------------------------------
    public void StartUp()
    {
        // Unlocks load first. Both loaders fill dictionaries with Add, which throws on a repeated
        // key, so StartUp must run only once per manager.
        LoadUnlockedPowerups();
        LoadPowerUps();
    }

    // ----------------------------------------------------------------------------------
    public void Setup()
    {
        Signal.AddListener<Vector2, Vector2>(SigType.HoldingDown, DragIntercept);
    }

    // ----------------------------------------------------------------------------------
    public bool IsPowerupUnlocked(PowerUpType i_type)
    {
        // Types missing from the map, including every type when no save record existed at load,
        // log a warning and count as locked.
        if (!mUnlockedPowers.ContainsKey(i_type))
        {
            Logger.Log("Warning: Powerup is not in unlock list: " + i_type.ToString(), LogType.Log, LogTag.Default);
            return false;
        }

        return mUnlockedPowers[i_type];
    }

    // ----------------------------------------------------------------------------------
    public RCRID GetRCRIDFromType(PowerUpType type)
    {
        // Only the four in-game types are registered, so any other type throws
        // KeyNotFoundException here.
        return mPowers[type].ID;
    }

    // ----------------------------------------------------------------------------------
    public BasePowerUp GetActivePowerUp()
    {
        if (State == "None")
            return null;

        // Relies on state names matching the enum names exactly, as Initialize sets them.
        PowerUpType type = Utils.ParseEnum<PowerUpType>(State);
        return mPowers[type];
    }

    // ----------------------------------------------------------------------------------
    public void UnlockPowerUp(PowerUpType i_type)
    {
        if (mUnlockedPowers.ContainsKey(i_type))
        {
            mUnlockedPowers[i_type] = true;
        }
        else
        {
            mUnlockedPowers.Add(i_type, true);
        }

        // Persists the flag under the record and field names that LoadUnlockedPowerups reads back,
        // keyed by the enum name, so renaming a PowerUpType member loses its saved unlock.
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("PowerUpsUnlocks", true);
        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(i_type.ToString(), true);
        field.Boolean = true;
        SaveLoadManager.Instance.RequestSave();
    }

    // ----------------------------------------------------------------------------------
    public void Terminate()
    {
        Signal.RemoveListener<Vector2, Vector2>(SigType.HoldingDown, DragIntercept);
    }

    // ----------------------------------------------------------------------------------
    public void CancelPowerUp(System.Action endAction = null)
    {
        if (mCurrent != null)
        {
            ActivationLock = true;
            // mCurrent is cleared before Cancel runs, so any call back into this manager during or
            // after the cancel finds no active powerup.
            BasePowerUp cached = mCurrent;
            mCurrent = null;
            cached.Cancel(endAction);
        }

        // Forced to None even when nothing was active.
        mStates.ForceSetState("None");
    }

    // ----------------------------------------------------------------------------------
    public void EndActive()
    {
        // Used from a powerup's own completion path, as the pregame base's Complete does, to go
        // idle without cancelling.
        mCurrent = null;
        State = "None";
    }

    // ----------------------------------------------------------------------------------
    public void HandleActivating() 
    {
    }

    // ----------------------------------------------------------------------------------
    public void HandleDeactivating() 
    {
    }

    // ----------------------------------------------------------------------------------
    public void HandleInsuficientInventory(RCRID id, PowerUpType type)
    {
        Logger.Log("Insuficient " + type.ToString() + " Power Ups", LogType.Warning, LogTag.Default);
        PowerUpStoreController storeDialog = (PowerUpStoreController)DialogManager.Instance.Show("PowerUpStoreDialog");

        // Store slots are keyed by the enum name; with no matching slot the method returns before
        // SetUp.
        if (!StoreManager.Instance.Shop.StoreSlots.ContainsKey(type.ToString()))
        {
            Logger.Log("ERROR! StoreData does not contain a storeslot for " + type.ToString() + "!!", LogType.Error, LogTag.Default);
            return;
        }

        StoreItem item = StoreManager.Instance.GetStoreItemForStoreSlot(type.ToString());

        storeDialog.SetUp(   item,                // item we are purchasing        
                            () =>
                            {
                                // The first callback resumes the level only when one exists; the
                                // second one, below, resumes it without that check.
                                if (Game.Instance.CurrentLevel != null)
                                    Game.Instance.CurrentLevel.Resume(true);
                                DialogManager.Instance.Show("GameInfoHUD");

                                // After we hide the store, show the sub menu again and activate the powerup button
                                DialogManager.Instance.Show<GameHudController>("GameHUD").UsePowerUp(type.ToString());
                            },
                            () =>
                            {
                                Game.Instance.CurrentLevel.Resume(true);
                                DialogManager.Instance.Show("GameInfoHUD");
                            }
                        );
    }

    // ----------------------------------------------------------------------------------
    public void HandlePowerUpNotAvailable(RCRID id, PowerUpType type)
    {
        Logger.Log(type.ToString() + " Is Currently not Available", LogType.Warning, LogTag.Default);
    }

    // ----------------------------------------------------------------------------------
    public bool IsAnInGamePowerUpUnlocked
    {
        get
        {
            // Checks the types whose numeric values run from 1 through 4, returning true at the
            // first unlocked one.
            for (int i = 1; i < 5; i++)
            {
                if (IsPowerupUnlocked((PowerUpType)i))
                    return true;
            }
            return false;
        }
    }

    // ----------------------------------------------------------------------------------
    public bool ActivatePowerUp(PowerUpType type, GameObject button)
    {
        if (ActivationLock)
        {
            return false;
        }

        BasePowerUp powerUp = mPowers[type];
        if (powerUp == null)
        {
            Logger.Log(type.ToString() + " Not Found.", LogType.Warning, LogTag.Default);
            return false;
        }

        // When a powerup is already active, a tutorial refuses the switch and choosing the same
        // one toggles it off. Choosing another cancels the current one with a callback that
        // retries this call for the new type. Every branch returns false, because any activation
        // happens later in that retry.
        if (mCurrent != null)
        {
            if (Game.Instance.Tutorials.IsActive)
            {
                return false;
            }
            else
            {
                if (mCurrent == powerUp)
                {
                    CancelPowerUp();
                    return false;
                }

                CancelPowerUp(() =>
                {
                    ActivatePowerUp(type, button);
                });

                // The new button is lit before the retry, but only when a button was given and it
                // is an in-game powerup with stock.
                if (button != null && powerUp is BaseGamePowerup && Inventory.Instance.CountOf(powerUp.ID) > 0)
                    (powerUp as BaseGamePowerup).ActivateButton(button);

                return false;
            }
        }

        Logger.Log("Activate Power Up: " + type, LogType.Log, LogTag.Default);


        // Tutorials skip the inventory check. The state is set before Activate so GetActivePowerUp
        // already resolves this powerup during activation, and mCurrent is set only after Activate
        // returns.
        if (Game.Instance.Tutorials.IsActive || Inventory.Instance.CountOf(powerUp.ID) > 0)
        {
            mStates.ForceSetState(type.ToString());
            if(powerUp is BaseGamePowerup)
            {
                var gamePowerup = powerUp as BaseGamePowerup;
                // The button is lit only if it is not lit already, for example by the switch
                // branch above.
                if(!gamePowerup.ButtonActive)
                    gamePowerup.ActivateButton(button);
                gamePowerup.Activate(button);
            }
            else
                powerUp.Activate();
            mCurrent = powerUp;
            return true;
        }
        else
        {

            // Out of stock: with no connection a text dialog is shown instead of the store, and in
            // either case nothing activates.
            if (!NetworkTest.ConnectionTest())
            {
                //You need to be connected to WIFI/3G to access the store for Powerups
                GenericDialogController dialog = DialogManager.Instance.Show<GenericDialogController>("GenericDialog", CanvasTarget.Main);
                dialog.SetData(
                    CSVManager.Get("GameText", "generic_msg_3", CSVManager.Language),
                    null, false);
            }
            else
            {
                HandleInsuficientInventory(powerUp.ID, type);
            }

            return false;
        }
    }

    // ----------------------------------------------------------------------------------
    public void PrepPregameBooster(PowerUpType i_type)
    {
        // Prepping the same type twice keeps one entry.
        if (!mPreppedPregamePowers.Contains(i_type))
            mPreppedPregamePowers.Add(i_type);
    }

    // ----------------------------------------------------------------------------------
    public void UnPrepPregamePowerup(PowerUpType i_type)
    {
        if (mPreppedPregamePowers.Contains(i_type))
            mPreppedPregamePowers.Remove(i_type);
    }

    // ----------------------------------------------------------------------------------
    public void ResetPregamePowerups()
    {
        mPreppedPregamePowers.Clear();
    }

    // ----------------------------------------------------------------------------------
    public BasePregamePowerup[] GetPreppedPowerUpActions()
    {
        // Non-star boosters are inserted at the front, so they end up in reverse prep order ahead
        // of any star. For example, prepping Bomb, Star, Purge gives Purge, Bomb, Star. Each call
        // builds new instances, and a prepped type that is not a pregame booster adds a null
        // entry.
        List<BasePregamePowerup> actions = new List<BasePregamePowerup>();

        // Always add the 'addition' boosters first
        for (int i = 0; i < mPreppedPregamePowers.Count; i++)
        {
            if (mPreppedPregamePowers[i] == PowerUpType.PGStar)
                actions.Add(GetPreGamePowerUpFromType(mPreppedPregamePowers[i]));
            else
                actions.Insert(0, GetPreGamePowerUpFromType(mPreppedPregamePowers[i]));
        }

        return actions.ToArray();
    }

    // ----------------------------------------------------------------------------------
    public BasePregamePowerup GetPreGamePowerUpFromType(PowerUpType type)
    {
        switch(type)
        {
            case PowerUpType.PGBomb: return new PGPowerUpBomb();
            case PowerUpType.PGLineClear: return new PGPowerUpLineClear();
            case PowerUpType.PGPurge: return new PGPowerUpPurge();
            case PowerUpType.PGStar: return new PGPowerUpStar();
        }
        // Any non-pregame type falls through to here and gets null.
        Logger.Log("Error! " + type.ToString() + " is not a pregame powerup!!", LogType.Error, LogTag.Dialogs);
        return null;
    }

    // ----------------------------------------------------------------------------------
    public bool TouchIntercept(GameTile tile)
    {
        // Locked tiles never reach a powerup and are reported as not intercepted.
        if (tile.Locked)
            return false;

        BasePowerUp powerup = GetActivePowerUp();
        if (powerup != null)
        {
            // A true result means the active powerup took the touch, and the TileSelect signal
            // goes out only after the powerup has handled the tile.
            powerup.TileSelect(tile);

	        Signal.Send<int>(SigType.TileSelect, tile.Index);

            return true;
        }
        return false;
    }

    // ----------------------------------------------------------------------------------
    public bool SwipeIntercept(Vector2 start, Vector2 dir)
    {
        // Like TouchIntercept, this returns true whenever a powerup is active, whether or not that
        // powerup uses the swipe.
        BasePowerUp powerup = GetActivePowerUp();
        if (powerup != null)
        {
            powerup.Swipe(start, dir);
            return true;
        }
        return false;
    }

    // ----------------------------------------------------------------------------------
    public bool ReleaseIntercept(Vector2 pos)
    {
        BasePowerUp powerup = GetActivePowerUp();
        if (powerup != null)
        {
            powerup.Release(pos);
            return true;
        }
        return false;
    }

    // ----------------------------------------------------------------------------------
    public void DragIntercept(Vector2 delta, Vector2 total)
    {
        // Registered by Setup for HoldingDown signals; only the per-event delta reaches the
        // powerup.
        BasePowerUp powerup = GetActivePowerUp();
        if (powerup != null)
        {
            powerup.Drag(delta);
        }
    }

    // ----------------------------------------------------------------------------------
    private void LoadPowerUps()
    {
        // Only these four types have entries; GetPreGamePowerUpFromType builds pregame boosters on
        // demand instead.
        mPowers.Add(PowerUpType.PowerBreak, new PowerUpBreakTile());
        mPowers.Add(PowerUpType.PowerSwap, new PowerUpSwapAny());
        mPowers.Add(PowerUpType.PowerStar, new PowerUpStarFall());
        mPowers.Add(PowerUpType.PowerDrag, new PowerUpDrag());
    }

    // ----------------------------------------------------------------------------------
    private void LoadUnlockedPowerups()
    {
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("PowerUpsUnlocks");

        // With no saved record the map stays empty, so every type reads as locked.
        if (record == null)
            return;

        // Reads the types whose numeric values are 0 through 9, storing a type with no saved field
        // as locked.
        for (int i = 0; i < 10; i++)
        {
            PowerUpType type = (PowerUpType)i;
            SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(type.ToString());

            if (field == null)
            {
                mUnlockedPowers.Add(type, false);
                continue;
            }

            mUnlockedPowers.Add(type, field.Boolean);
        }
    }

}
