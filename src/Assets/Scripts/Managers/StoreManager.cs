/*
 * Lazily created singleton that loads the store catalog and shop config, tracks lifetime spending
 * and runs a purchase-tier system. Each purchase is counted at the current tier and moves the
 * player up one tier until the spend thresholds cap it. Idle time drops the player back down, one
 * tier per elapsed window. GetLargeDisplayItem picks the featured display by trying a chapter
 * offer, then an active event, then the timed special for the player's tier. The fields mItem and
 * mDealExpires carry the cost-check item and the countdown end through those helpers during a
 * single call, and tier state lives in SaveUtils and the save file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreManager
{
    private static StoreManager _instance;
    public DateTime LastPurchaseTime { get; private set; }
    public TimeSpan TimeSincePurchase { get { return TimeKeeper.SafeUtcTime - LastPurchaseTime; } }
    public int TotalSpent { get; private set; }
    public int TotalPurchaseEvents { get; private set; }
    public StoreData List;
    public ShopData Shop;
    private DateTime mDealExpires;
    private StoreItem mItem;
    /// <summary>
    /// Chapters whose offers are unlocked but not bought. It is filled by StartUp and
    /// UnlockChapterOffer, and read for unlock checks and random picks.
    /// </summary>
    private HashSet<int> mUnpurchasedChapterOffers = new HashSet<int>();

    public static StoreManager Instance
    {
        get
        {
            if (_instance == null) _instance = new StoreManager();
            return _instance;
        }
    }

    /// <summary>
    /// The other members assume List and Shop are non-null, so this runs first. On any exception it
    /// substitutes empty containers and returns false, and the chapter set may then be only partly
    /// filled.
    /// </summary>
    public bool StartUp()
    {
        try
        {
            List = DataManager.Instance.GetData<StoreData>(DataType.Store, AccessLevel.StartAtServer);
            if (List == null) List = new StoreData();
            Shop = DataManager.Instance.GetData<ShopData>(DataType.Shop, AccessLevel.StartAtServer);
            if (Shop == null) Shop = new ShopData();

            LastPurchaseTime = SaveUtils.GetLastPurchaseEvent();
            TotalSpent = SaveUtils.LifeTimeSpent();
            TotalPurchaseEvents = SaveUtils.LifeTimePurchaseCount();

            // Chapters 1 through CurrentArea-1 count as reached. For example, CurrentArea 4 checks
            // chapters 1, 2 and 3 and keeps the ones not yet bought.
            for (int i = 1; i < Game.Instance.CurrentArea; i++)
            {
                if (!SaveUtils.GetBoughtChapterOffer(i))
                    mUnpurchasedChapterOffers.Add(i);
            }
        }
        catch
        {
            if (List == null) List = new StoreData();
            if (Shop == null) Shop = new ShopData();
            Logger.Log("Store Manager Failed to Get Store Data.", LogType.Error, LogTag.Init);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only names are checked for duplicates: a repeated name returns null and adds nothing, while
    /// a repeated id is accepted.
    /// </summary>
    public StoreItem CreateStoreItem( int id, string name )
    {
        for (int i = 0; i < List.Items.Count; i++)
        {
            if (List.Items[i].UniqueName == name ) return null;
        }
        StoreItem item = new StoreItem(id, name);
        List.Items.Add(item);
        return item;
    }
    public void RemoveStoreItem( int id )
    {
        for ( int i = 0; i < List.Items.Count; i++ )
        {
            if (List.Items[i].ID == id) List.Items.RemoveAt(i);
        }
    }
    /// <summary>
    /// Returns null when the id is missing. The ByUniqueName and ByUniqueID lookups below instead
    /// return a blank StoreItem (ID 0, null names, empty lists), so their callers cannot test for
    /// null.
    /// </summary>
    public StoreItem GetItem( int id )
    {
        for ( int i = 0; i < List.Items.Count; i++ )
        {
            if (List.Items[i].ID == id) return List.Items[i];
        }
        return null;
    }
    public void SaveStoreData()
    {
        DataManager.Instance.SerializeAndSave<StoreData>(DataType.Store, List, "1");
    }
    public List<StoreItem> GetStoreItemsRewardingId( RCRID inventoryId )
    {
        List<StoreItem> items = new List<StoreItem>();
        // Each item is added at most once, even if several of its rewards share the ID, because
        // the inner loop breaks on the first hit.
        for ( int i = 0; i < List.Items.Count; i ++ )
        {
            for ( int j = 0; j < List.Items[i].Rewards.Count; j ++ )
            {
                if (List.Items[i].Rewards[j].ID == inventoryId)
                {
                    items.Add(List.Items[i]);
                    break; // Move to the next item in the list.
                }
            }
        }

        return items;
    }
    public StoreItem GetStoreItemByUniqueName( string name )
    {
        for (int i = 0; i < List.Items.Count; i++)
        {
            if (name == List.Items[i].UniqueName) return List.Items[i];
        }
        return new StoreItem(); // Item not found.
    }
    public StoreItem GetStoreItemByUniqueID( int id )
    {
        for (int i = 0; i < List.Items.Count; i++)
        {
            if (id == List.Items[i].ID) return List.Items[i];
        }
        return new StoreItem(); // Item not found.
    }
    /// <summary>
    /// Returns true on any Currency cost; if other costs sit beside it, it also logs an error.
    /// </summary>
    public bool ItemHasCurrencyCost( StoreItem item )
    {
        for (int i = 0; i < item.Costs.Count; i++)
        {
            if (item.Costs[i].ID == RCRID.Currency)
            {
                if (item.Costs.Count != 1) Logger.Log("Warning! Store item cost includes Currency and something else! " +
                    "Other costs will not be processed properly.", LogType.Error);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// A missing slot gives null, but a slot naming an ID that is absent from the catalog gives a
    /// blank StoreItem.
    /// </summary>
    public StoreItem GetStoreItemForStoreSlot( string slotName )
    {
        // Ensure the store slot has an item set.
        if (!Shop.StoreSlots.ContainsKey(slotName)) return null;
        // Get a reference to the item in the store list.
        return Instance.GetStoreItemByUniqueID(Shop.StoreSlots[slotName]);
    }

    /// <summary>
    /// With the default 0, this only refreshes TotalSpent from the save. GetMaxPurchaseTier relies
    /// on that path, so calling it from inside the purchase branch does not recurse.
    /// </summary>
    public int LifeTimeSpent( int toAdd = 0 )
    {
        TotalSpent = SaveUtils.LifeTimeSpent(toAdd);

        if ( toAdd != 0 ) // We just added to the lifetime spent, so this must be a purchase event.
        {
            LastPurchaseTime = TimeKeeper.SafeUtcTime;
            SaveUtils.SetLastPurchaseEvent(LastPurchaseTime);
            TotalPurchaseEvents = SaveUtils.LifeTimePurchaseCount(1);

            // The purchase is counted at the tier the player held before moving. Below the cap,
            // the player climbs one tier, the tier clock restarts and the offset resets to one
            // tick. At the cap, the offset becomes the time elapsed since entering the tier.
            int savedTier = SaveUtils.SavedPurchaseTier();
            PurchasesPerTier(savedTier, true);
            if (savedTier < GetMaxPurchaseTier())
            {
                SaveUtils.SavedPurchaseTier(savedTier + 1);
                SaveUtils.EnteredPurchaseTierTime(DateTime.UtcNow);
                SaveUtils.PurchasePositionOffset(new TimeSpan(1));
            }
            else // We've reached the max tier. Record how much time has past (so we know when to go back a tier).
                SaveUtils.PurchasePositionOffset(DateTime.UtcNow - SaveUtils.EnteredPurchaseTierTime());
        }

        return TotalSpent;
    }

    // Given the player's last visit time and the time that the player's current purchase tier began, determine if the player's
    // tier needs to be dropped back down (if at all).
    public TimeSpan CurrentTimeToDrop()
    {
        return DropTierTimespan(CurrentPurchaseTier());
    }
    /// <summary>
    /// Scales the tuned maximum by 1 + (1 + here − below) / (here + below), using the purchase
    /// counts at this tier and the one beneath, so more buying at the current tier lengthens the
    /// wait. For example, counts 3 and 1 give 1 + 3/4 = 1.75, so a 2-day max becomes 3.5 days. The
    /// result never falls below the tuned minimum, and tier 1 or lower logs an error and returns 7
    /// days.
    /// </summary>
    private TimeSpan DropTierTimespan( int fromTier )
    {
        if (fromTier <= 1) {
            Logger.Log("Error! Cannot drop farther than Purchase Tier 1!", LogType.Error, LogTag.Store);
            return new TimeSpan(7, 0, 0, 0); // So the player will never drop a tier.
        }

        float tierCount = PurchasesPerTier(fromTier);
        float tierBelowCount = PurchasesPerTier(fromTier - 1);
        
        TimeSpan maxDrop = GameUtils.StringToTimeSpan(Game.Instance.Tuning.Store.MaxTimeToDropTier);
        float ticks = maxDrop.Ticks * (1 + ((1 + tierCount - tierBelowCount) / (tierCount + tierBelowCount)));
        maxDrop = TimeSpan.FromTicks((long)ticks);
        TimeSpan minDrop = GameUtils.StringToTimeSpan(Game.Instance.Tuning.Store.MinTimeToDropTier);
        return maxDrop > minDrop ? maxDrop : minDrop;
    }
    /// <summary>
    /// Reads the save field "PurchasesAtTier" plus the tier number. With addPurchase, the stored
    /// integer is incremented before it is returned.
    /// </summary>
    private int PurchasesPerTier( int tier, bool addPurchase = false )
    {
        SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Purchases").GetSaveLoadField("PurchasesAtTier" + tier);
        if (addPurchase) field.Integer++;
        return field.Integer;
    }

    /// <summary>
    /// The strict comparison means ties keep the lower tier, and a player with no recorded
    /// purchases gets tier 0.
    /// </summary>
    public int GetMostCommonTier()
    {
        int best = 0;
        int index = 0;
        for ( int i = 0; i < Game.Instance.Tuning.Store.TierThreshold.Count; i ++ )
        {
            if (PurchasesPerTier(i) > best)
            {
                best = PurchasesPerTier(i);
                index = i;
            }
        }
        return index;
    }

    /// <summary>
    /// Returns the index of the first threshold the lifetime spend has not reached. With thresholds
    /// [0, 500, 2000]: spend 700 gives 2, spend 300 gives 1, spend 0 gives 1 because 0 is not below
    /// 0, and spend past every threshold returns the last index.
    /// </summary>
    private int GetMaxPurchaseTier()
    {
        int lifetimeSpent = LifeTimeSpent();
        for (int i = 0; i < Game.Instance.Tuning.Store.TierThreshold.Count; i++)
        {
            int costThreshold = Game.Instance.Tuning.Store.TierThreshold[i];
            // Get the last tier the player can access given the most recent purchase event.
            if (lifetimeSpent < costThreshold) return i;
        }
        return Game.Instance.Tuning.Store.TierThreshold.Count - 1; // If the lifetime spent is greater than any threshold, return the last threshold (max tier).
    }

    /// <summary>
    /// Applies any drops owed since the last visit. Starting from the saved tier's entry time plus
    /// its offset, each elapsed drop window lowers the tier by one (never below 1), moves the entry
    /// time to that window's end and resets the offset. The next window is then measured from that
    /// point. For example, if tier 3's window is 2 days, tier 2's is 1.5 days and 4 days have
    /// passed, both drops apply and the player lands on tier 1. A save is requested on every call.
    /// </summary>
    public int CurrentPurchaseTier()
    {
        DateTime now = DateTime.UtcNow;
        DateTime latestTierTime = SaveUtils.EnteredPurchaseTierTime();
        TimeSpan offSetTime = SaveUtils.PurchasePositionOffset();
        int max = GetMaxPurchaseTier();
        int savedTier = SaveUtils.SavedPurchaseTier();

        DateTime droptime = latestTierTime + offSetTime + DropTierTimespan(savedTier);
        while (now > droptime && savedTier > 1)
        {
            savedTier--;
            SaveUtils.EnteredPurchaseTierTime( droptime > now ? now : droptime );
            droptime += DropTierTimespan(savedTier);
            SaveUtils.PurchasePositionOffset(new TimeSpan(1));
            SaveUtils.SavedPurchaseTier(savedTier);
        }

        SaveLoadManager.Instance.RequestSave();
        return savedTier;
    }

    /// <summary>
    /// If an item is specified, it will only return a display which either costs no gems, or which the player
    /// has enough gems themselves to cover the sale.
    /// </summary>
    public StoreDisplay GetLargeDisplayItem(out DateTime expireTime, StoreItem item = null)
    {
        // Read later by CostCheckDisplay, for this call only.
        mItem = item; // If this is not null, it will be used for a cost check.
        // The default DateTime means no countdown; only FindQualifyingSpecial sets a later value.
        mDealExpires = new DateTime();

        // Check to see if the player has an unclaimed chapter offer that's still alive.
        StoreDisplay chapterDisplay = FindQualfyingChapterOffer();
        if (chapterDisplay != null)
        {
            expireTime = mDealExpires;
            return chapterDisplay;
        }

        // Check to see if there's a valid event available (also checks whether or not the player has claimed it).
        StoreDisplay eventDisplay;
        string dispName = "none";
        eventDisplay = FindEventSpecial(out dispName);
        // The event branch is chosen by the returned name, not by the display. An active event
        // whose display fails the cost check therefore returns null instead of falling through to
        // the tier special.
        if (dispName != "none" )
        {
            expireTime = mDealExpires;
            return eventDisplay;
        }

        // Get the privileged deal for the player's current tier.
        StoreDisplay specialDisplay = FindQualifyingSpecial();
        expireTime = mDealExpires;

        return specialDisplay;
    }

    /// <summary>
    /// Chapter 0 only logs an assertion and still proceeds. The initial duration from
    /// HoursForInitialChapterOffer, a fresh random gap and the start time go to the save. It then
    /// returns the offer named for the chapter, or null if the config has none.
    /// </summary>
    public OneTimeOffer UnlockChapterOffer( int chapter )
    {
        // Warn about unlocks for chapter zero.
        if (chapter == 0)
        {
            Logger.Log("Stop trying to unlock chapter zero, doofus!", LogType.Assert, LogTag.Store);
        }
        // Ensure the player has not bought the current chapter yet.
        if (SaveUtils.GetBoughtChapterOffer(chapter))
        {
            Logger.Log("Hey! You've bought this chapter already! What gives?!", LogType.Assert, LogTag.Store);
            return null;
        }

        mUnpurchasedChapterOffers.Add(chapter);

        TimeSpan offerDuration = new TimeSpan(this.Shop.HoursForInitialChapterOffer, 0, 0);
        TimeSpan gap = GetNewGapBetweenOffers();

        SaveUtils.SetOfferDuration(offerDuration);
        SaveUtils.SetLatestOfferBeganTime(TimeKeeper.SafeUtcTime);
        SaveUtils.SetGapBetweenOffers(gap);
        SaveUtils.SetLatestChapterOffer(chapter);

        return (OneTimeOffer)GetChapterOffer(chapter);
    }

    private StoreDisplay FindQualfyingChapterOffer()
    {
        return null;
    }

    private StoreDisplay GetChapterOffer(int chapter)
    {
        for ( int i = 0; i < Shop.ChapterOffers.Count; i ++ )
        {
            // The data name is lowercased before the comparison, so "C3" matches chapter 3.
            if ( Shop.ChapterOffers[i].OfferName.ToLower() == ChapterOfferName(chapter) ) return Shop.ChapterOffers[i];
        }
        return null;
    }

    // This sucks. HashSets take the fun away from for loops.
    private int GetRandomUnpurchasedPack()
    {
        // Picks a uniform position among the set's entries by walking its enumeration. An empty
        // set returns -1.
        int target = UnityEngine.Random.Range(0, mUnpurchasedChapterOffers.Count);
        int counter = 0;
        foreach ( int i in mUnpurchasedChapterOffers )
        {
            if (counter == target) return i;
            counter++;
        }
        return -1;
    }

    private TimeSpan GetNewGapBetweenOffers()
    {
        int hours = UnityEngine.Random.Range(Shop.HoursBetweenOffersRange[0], Shop.HoursBetweenOffersRange[1]);
        return new TimeSpan(hours, 0, 0);
    }

    private TimeSpan GetNewOfferDuration()
    {
        int hours = UnityEngine.Random.Range(Shop.OfferHoursDurationRange[0], Shop.OfferHoursDurationRange[1]);
        return new TimeSpan(hours, 0, 0);
    }

    // Apparently DateTime can't do nulls; use eventname instead.
    private StoreDisplay FindEventSpecial( out string eventname )
    {
        // Start and end strings are parsed as tick counts and compared with UtcNow ticks,
        // exclusive at both ends.
        long now = DateTime.UtcNow.Ticks;
        // Loop through the events and return whichever bundle is currently active.
        for ( int i = 0; i < Shop.Events.Count; i ++ )
        {
            if (Utils.StringToLong(Shop.Events[i].StartTime) < now && Utils.StringToLong(Shop.Events[i].EndTime) > now)
            {
                // The event has not expired, so check to see if the player has dismissed it yet.
                if (SaveUtils.LastEventPurchased() != Shop.Events[i].EventName)
                {
                    // Player is inside an unexpired, not yet dismissed event; Return the display for the player's current purchase tier.
                    int tier = Instance.GetMostCommonTier();
                    eventname = Shop.Events[i].EventName;
                    // A tier past the end of EventTiers falls back to the first entry.
                    if (tier >= Shop.Events[i].EventTiers.Count)
                        return CostCheckDisplay(Shop.Events[i].EventTiers[0]);
                    return CostCheckDisplay(Shop.Events[i].EventTiers[tier]);
                }
                else break; // Don't look at any more events.
            }
        }
        eventname = "none";
        return null;
    }

    private SpecialTrack FindPlayerTrack()
    {
        // CurrentPurchaseTier also applies pending drops to the save. Tracks match on "T" plus the
        // tier, so tier 2 looks for "T2". An unmatched tier uses the first track, and null comes
        // back only when there are no tracks.
        int tier = Instance.CurrentPurchaseTier();
        string type = "T" + tier;
        for (int i = 0; i < Shop.SpecialDisplayTracks.Count; i++)
        {
            if (Shop.SpecialDisplayTracks[i].Type == type) return Shop.SpecialDisplayTracks[i];
        }
        if (Shop.SpecialDisplayTracks.Count == 0) return null;
        return Shop.SpecialDisplayTracks[0]; // If we can't find it, initiate a fallback.
    }

    private StoreDisplay FindQualifyingSpecial()
    {
        SpecialTrack track = FindPlayerTrack();
        if (track == null) return null;
        // The sort is ascending, so the last display's offset is the rotation length.
        List<StoreDisplay> displays = SortByExpOffset(track.Displays);
        TimeSpan loopTime = displays.Count == 0 ? TimeSpan.Zero : GameUtils.StringToTimeSpan(displays[displays.Count - 1].ExpirationOffset); // Returns max expiration time
        if (displays.Count == 0 || loopTime.Ticks < 1)
        {
            Logger.Log("Problem with track data while trying to find the qualifying special.", LogType.Error, LogTag.Store);
            return null;
        }
        DateTime now = TimeKeeper.SafeUtcTime;
        DateTime tierStart = SaveUtils.EnteredPurchaseTierTime();
        TimeSpan totalOffset = SaveUtils.PurchasePositionOffset();
        TimeSpan sinceLast = now - tierStart;
        // Elapsed time and stored offset are both wrapped into one rotation; a value exactly equal
        // to loopTime is left as is. With offsets 1d, 3d and 5d, 12 days elapsed wraps to 7d and
        // then to 2d.
        while (sinceLast > loopTime)
            sinceLast -= loopTime;
        TimeSpan offset = totalOffset;
        while (offset > loopTime)
            offset -= loopTime;
        // Finds the display that the stored offset falls in.
        int qualifyingIndex = 0;
        for (int i = 0; i < displays.Count; i++)
        {
            if (GameUtils.StringToTimeSpan(displays[i].ExpirationOffset) > offset)
            {
                qualifyingIndex = i;
                break;
            }
        }
        // Picks the first display whose offset exceeds the wrapped elapsed time. At 2d that is the
        // 3d display, whose own window is 3d − 1d = 2d.
        for ( int i = 0; i < displays.Count; i ++ )
        {
            if ( GameUtils.StringToTimeSpan(displays[i].ExpirationOffset) > sinceLast )
            {
                TimeSpan unqiueDisplayTime = i == 0 ? GameUtils.StringToTimeSpan(displays[i].ExpirationOffset) : GameUtils.StringToTimeSpan(displays[i].ExpirationOffset) - GameUtils.StringToTimeSpan(displays[i - 1].ExpirationOffset);
                // Returns nothing when the current display is the one the stored offset points at
                // and less than its window has passed since tierStart plus offset. A one-tick
                // offset, the reset value, skips this check.
                if (unqiueDisplayTime > now - (tierStart + totalOffset) && qualifyingIndex == i && totalOffset.Ticks > 1) 
                    return null; // The player has dismissed this display before.
                if ( displays[i].ShowCountdown )
                {
                    // At 2d elapsed into the 3d display, 1d remains. Above tier 1, the countdown
                    // ends at the tier drop time instead if that comes sooner.
                    TimeSpan timeLeftOnDisplay = GameUtils.StringToTimeSpan(displays[i].ExpirationOffset) - sinceLast;
                    if (Instance.CurrentPurchaseTier() > 1 )
                    {
                        DateTime dropTime = tierStart + totalOffset + Instance.CurrentTimeToDrop();
                        if (dropTime - now < timeLeftOnDisplay) mDealExpires = dropTime;
                        else mDealExpires = now + timeLeftOnDisplay;
                    }
                    else
                    {
                        mDealExpires = now + timeLeftOnDisplay;
                    }
                    
                }
                return CostCheckDisplay(displays[i]);
            }
        }
        return null;
    }

    /// <summary>
    /// Without mItem, every display passes. Otherwise the gems granted by the display's own item
    /// count toward mItem's gem cost. For example, a 50-gem refund plus 30 owned is 80, which is
    /// below a cost of 100, so the result is null.
    /// </summary>
    private StoreDisplay CostCheckDisplay(StoreDisplay sd)
    {
        if (mItem == null) return sd;
        int possibleRefund = Instance.GetStoreItemByUniqueID(sd.ItemID).GetAmountOfRewardType(RCRID.Gem);
        int ownedGems = Inventory.Instance.CountOf(RCRID.Gem);
        int neededGems = mItem.GetAmountOfCostType(RCRID.Gem);
        if (possibleRefund + ownedGems >= neededGems)
            return sd;
        return null;
    }

    public bool IsChapterOfferUnlocked(int chapter)
    {
        return mUnpurchasedChapterOffers.Contains(chapter);
    }

    private string ChapterOfferName(int chapter)
    {
        return "c" + chapter;
    }

    /// <summary>
    /// Writes one line per item as "id,name,localized,$", with the $ only for real-money items.
    /// Each item line is followed by one ",R,id,qty" line per reward and one ",C,id,qty" line per
    /// cost.
    /// </summary>
    public void StoreCSV()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (StoreItem item in List.Items)
        {
            string costsRM = item.CostsRealMoney() ? "$" : string.Empty;
            sb.AppendLine(string.Format("{0},{1},{2},{3}", item.ID, item.UniqueName, item.LocalizedName, costsRM));
            for (int i = 0; i < item.Rewards.Count; i++)
            {
                RCR reward = item.Rewards[i];
                sb.AppendLine(string.Format(",R,{0},{1}", reward.ID, reward.Quantity));
            }
            for (int i = 0; i < item.Costs.Count; i++)
            {
                RCR cost = item.Costs[i];
                sb.AppendLine(string.Format(",C,{0},{1}", cost.ID, cost.Quantity));
            }
        }
        DataManager.Instance.ManualFileSave(sb.ToString(), "StoreCSV.csv");
    }

    /// <summary>
    /// Sorts the given list in place, ascending by parsed ExpirationOffset, and returns that same
    /// list, so the track's own Displays order changes. Each pass moves the element at i+1 toward
    /// the front by adjacent swaps.
    /// </summary>
    private List<StoreDisplay> SortByExpOffset(List<StoreDisplay> ssd)
    {
        for (int i = 0; i < ssd.Count - 1; i++)
        {
            for (int j = i + 1; j > 0; j--)
            {
                if (GameUtils.StringToTimeSpan(ssd[j - 1].ExpirationOffset) > GameUtils.StringToTimeSpan(ssd[j].ExpirationOffset))
                {
                    StoreDisplay temp = ssd[j - 1];
                    ssd[j - 1] = ssd[j];
                    ssd[j] = temp;
                }
            }
        }
        return ssd;
    }
}
