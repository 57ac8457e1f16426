/*
 * Keeps the player's item counts as integer fields of one record in the static save file, one
 * field per RCRID, plus a Started flag that makes the first-run setup happen once. The static
 * methods change the counts: Add skips, clamps and requests a save, Spend checks the count before
 * calling Add, and GiveBonusReward adds and reports telemetry. CanMakeTransaction checks a store
 * item's in-game costs and ProcessSuccess applies its costs and rewards. ResolveInventoryAdds
 * turns the grants found in the login profile's level scores into local additions and returns the
 * zeroes that clear them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The player's items (lives, gems, boosters...) counted per RCRID in the static save file, with their limits.
/// </summary>
public class Inventory
{
    private const string RecordName = "Inventory";
    private const int DefaultMaxLives = 5;
    // Server-granted additions arrive as level scores under these keys (base + RCRID).
    private const int ServerAddOffset = 20000;

    private static Inventory _instance;

    public static Inventory Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Inventory();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Each RCRID is stored under its enum name as the field key, so renaming an enum member leaves
    /// its old count under the old key.
    /// </summary>
    private SaveLoadManager.SaveLoadField GetField(RCRID id)
    {
        return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord(RecordName, true).GetSaveLoadField(id.ToString(), true);
    }

    public bool StartUp()
    {
        try
        {
            SaveLoadManager.SaveLoadField started = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord(RecordName, true).GetSaveLoadField("Started", true);
            // Runs only while the Started flag is unset; the flag is set at the end, so later
            // start-ups keep the lives the player has.
            if (!started.Boolean)
            {
                // Starting lives come from tuning when it gives a positive number, otherwise the
                // lives maximum, which is 5 when tuning has none.
                int lives = Game.Instance.Tuning != null && Game.Instance.Tuning.Lives.StartingLives > 0 ? Game.Instance.Tuning.Lives.StartingLives : MaxOf(RCRID.Life);
                GetField(RCRID.Life).Integer = lives;
                // Sets the regeneration clock to now, the point from which LifeManager counts
                // lives earned.
                SaveUtils.SaveLastTimeLifeEarned(TimeKeeper.SafeUtcTime);
                started.Boolean = true;
                Save();
            }
        }
        catch (Exception e)
        {
            // An exception before the flag is set leaves Started false, so the next start-up runs
            // the setup again.
            Logger.Log("Inventory failed to start: " + e.Message, 3, LogTag.Init);
            return false;
        }
        return true;
    }

    public int CountOf(RCRID id)
    {
        return GetField(id).Integer;
    }

    public int MaxOf(RCRID id)
    {
        // Only lives have a cap; any other item's maximum is int.MaxValue, so IsFull is false for
        // it unless its count reaches that value.
        if (id == RCRID.Life)
        {
            if (Game.Instance.Tuning != null && Game.Instance.Tuning.Lives.MaxLives > 0)
            {
                return Game.Instance.Tuning.Lives.MaxLives;
            }
            return DefaultMaxLives;
        }
        return int.MaxValue;
    }

    public bool IsFull(RCRID id)
    {
        return CountOf(id) >= MaxOf(id);
    }

    public void Save()
    {
        SaveLoadManager.Instance.RequestSave();
    }

    /// <summary>
    /// Applies the additions the server holds for this player and returns the level scores that clear them on the server.
    /// </summary>
    public Dictionary<string, int> ResolveInventoryAdds()
    {
        Dictionary<string, int> cleared = new Dictionary<string, int>();
        // Without a loaded profile or its level scores there is nothing to apply, and the empty
        // map clears nothing on the server.
        if (!AccountManager.Instance.HasProfileData || AccountManager.Instance.Login.profile.level_scores == null)
        {
            return cleared;
        }
        Dictionary<string, int> scores = AccountManager.Instance.Login.profile.level_scores;
        foreach (RCRID id in Enum.GetValues(typeof(RCRID)))
        {
            // The grant key is ServerAddOffset plus the enum value: an RCRID with value 3 reads
            // the score "20003".
            string key = (ServerAddOffset + (int)id).ToString();
            int amount;
            // Zero or negative scores mean no pending grant and are left alone; each grant applied
            // is answered with a zero under the same key.
            if (scores.TryGetValue(key, out amount) && amount > 0)
            {
                GiveBonusReward(id, amount, ItemSource.Unknown, "server");
                cleared.Add(key, 0);
            }
        }
        // the login profile keeps the grants: zeroed there, the PUT of these zeroes would be dropped as unchanged
        return cleared;
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder("Inventory:");
        foreach (RCRID id in Enum.GetValues(typeof(RCRID)))
        {
            int count = CountOf(id);
            // Items with a zero count are left out, so an empty inventory prints just
            // "Inventory:".
            if (count != 0)
            {
                sb.Append(" " + id + "=" + count);
            }
        }
        return sb.ToString();
    }

    #region Static
    public static void Add(RCRID id, int qty)
    {
        // None and Currency are not counted here, and a zero quantity changes nothing, not even a
        // save request.
        if (id == RCRID.None || id == RCRID.Currency || qty == 0)
        {
            return;
        }
        // Infinite life is a time, not a count: the hours extend the saved end time, counted from
        // now once it has passed. With 30 minutes left, 2 more hours end 2.5 hours from now.
        if (id == RCRID.InfiniteLifeHours)
        {
            DateTime end = SaveUtils.GetInfiniteLifeEndTime();
            DateTime now = TimeKeeper.SafeUtcTime;
            SaveUtils.SaveInfiniteLifeEndTime((end > now ? end : now).AddHours(qty));
            return;
        }
        SaveLoadManager.SaveLoadField field = Instance.GetField(id);
        // Counts never go below zero: 2 lives with qty -5 give 0.
        int count = Mathf.Max(0, field.Integer + qty);
        if (id == RCRID.Life)
        {
            // Spending from a full stock restarts the regeneration clock; while full, LifeManager
            // holds that clock at now, so the first regained life comes one interval after this
            // spend.
            if (field.Integer >= Instance.MaxOf(id) && qty < 0)
            {
                SaveUtils.SaveLastTimeLifeEarned(TimeKeeper.SafeUtcTime);
            }
            // Lives above the maximum are cut off: 4 of 5 plus 3 gives 5, and the surplus is lost.
            count = Mathf.Min(count, Instance.MaxOf(id));
        }
        field.Integer = count;
        Logger.Log("[Inventory]: " + id + " " + (qty > 0 ? "+" : "") + qty + " = " + count, 1, LogTag.Store);
        // Every RCRID whose value lies between PowerUpBreak and PowerUpGuess counts as a power-up
        // here.
        if (id >= RCRID.PowerUpBreak && id <= RCRID.PowerUpGuess)
        {
            // the game HUD's count of it ("PowerBreakLeft"...)
            UIBindings.Instance.Refresh(id.ToString().Replace("PowerUp", "Power") + "Left");
        }
        Instance.Save();
    }

    public static bool Spend(RCRID id, int qty)
    {
        // Nothing is taken unless the whole quantity is held; the caller learns of it only from
        // the false result.
        if (Instance.CountOf(id) < qty)
        {
            Logger.Log("[Inventory]: Cannot spend " + qty + " " + id, 2, LogTag.Store);
            return false;
        }
        Add(id, -qty);
        return true;
    }

    public static void GiveBonusReward(RCRID id, int qty, ItemSource source, string note = "")
    {
        // Add applies its own skips and caps, while telemetry reports the qty asked for, not the
        // amount stored.
        Add(id, qty);
        TelemetryManager.ProcessGainedRewardEvent(id, qty, source, note);
        if (id == RCRID.Gem)
        {
            TelemetryManager.ProcessGainedGemEvent(qty, source);
        }
    }

    public static void GiveBonusReward(int id, int qty, ItemSource source, string note = "")
    {
        // Casts without checking, so an int with no RCRID member goes to Add as it is.
        GiveBonusReward((RCRID)id, qty, source, note);
    }

    /// <summary>
    /// True when the player holds every in-game cost of the item (real-money costs are paid outside).
    /// </summary>
    public static bool CanMakeTransaction(StoreItem item)
    {
        if (item == null)
        {
            return false;
        }
        for (int i = 0; i < item.Costs.Count; i++)
        {
            if (item.Costs[i].ID == RCRID.Currency)
            {
                continue;
            }
            // One cost the player cannot cover fails the whole item; an item with no costs passes.
            if (Instance.CountOf(item.Costs[i].ID) < item.Costs[i].Quantity)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Applies a purchase the server accepted. Gems are the server's: its answer has already set them (AccountManager.SyncGems).
    /// </summary>
    public static void ProcessSuccess(StoreItem item)
    {
        for (int i = 0; i < item.Costs.Count; i++)
        {
            // Gem costs are skipped because the server's answer already set the gem count;
            // spending them here would take them twice.
            if (item.Costs[i].ID != RCRID.Currency && item.Costs[i].ID != RCRID.Gem)
            {
                Spend(item.Costs[i].ID, item.Costs[i].Quantity);
            }
        }
        for (int i = 0; i < item.Rewards.Count; i++)
        {
            if (item.Rewards[i].ID != RCRID.Gem)
            {
                GiveBonusReward(item.Rewards[i].ID, item.Rewards[i].Quantity, ItemSource.Purchased, item.UniqueName);
            }
        }
        // Add already requested a save after each change; this is one more request for the whole
        // purchase.
        Instance.Save();
    }
    #endregion
}
