/*
 * Serializable data shapes for the store. StoreData holds the purchasable catalog as StoreItem
 * entries. ShopData holds how the shop presents that catalog: timed events with per-tier displays,
 * tier-keyed special tracks, chapter offers, random hour ranges and a map from slot name to item
 * ID. Each StoreItem lists its rewards, costs and requirements as RCR pairs of an RCRID and a
 * quantity, and its helpers scan those lists to price or classify the item. StoreDisplay entries
 * point back at catalog items through ItemID.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

[Serializable]
public class StoreData : DataFile
{
   public int NextId;
   public List<StoreItem> Items = new List<StoreItem>();
}

[Serializable]
public class ShopData : DataFile
{
    public int HoursForInitialChapterOffer; // This is inconsistant, but it's easier to read. When a chapter offer is added, this is the number of hours until expiration.
    public List<StoreEvent> Events = new List<StoreEvent>();
    public List<SpecialTrack> SpecialDisplayTracks = new List<SpecialTrack>();
    public SpecialOfferPromptTime PromptTime;
    public List<StoreDisplay> ShortDisplayList = new List<StoreDisplay>();
    public List<StoreDisplay> FullDisplayList = new List<StoreDisplay>();
    public List<OneTimeOffer> ChapterOffers = new List<OneTimeOffer>();
    /// <summary>
    /// StoreManager reads this as a [min, max] pair passed to Unity's integer Random.Range, so it
    /// needs at least two entries and the max is exclusive; OfferHoursDurationRange is read the
    /// same way.
    /// </summary>
    public List<int> HoursBetweenOffersRange = new List<int>();
    public List<int> OfferHoursDurationRange = new List<int>();
    /// <summary>
    /// Each value is a StoreItem ID, resolved against StoreData.Items when a slot is looked up.
    /// </summary>
    public Dictionary<string, int> StoreSlots = new Dictionary<string, int>();    
}
[Serializable]
public class SpecialTrack
{
    public string Type;
    public int CostThreshold;
    public List<StoreDisplay> Displays;
}
[Serializable]
public class OneTimeOffer : StoreDisplay
{
    public string OfferName;
    public List<string> ImageNames;
}

[Serializable]
public class StoreEvent
{
    public string EventName;
    public string StartTime;
    public string EndTime;
    public List<StoreDisplay> EventTiers;
}

[Serializable]
public class StoreDisplay
{
    public string PrefabName;
    public int ItemID;
    public List<string> Images = new List<string>();
    public List<string> Texts = new List<string>();
    public string EndTime;
    /// <summary>
    /// Parsed as a time span. Within a track, displays are sorted by this value, and the largest
    /// one sets the length of the repeating rotation.
    /// </summary>
    public string ExpirationOffset; // Offset use to figure out when to display this one.
    public bool ShowCountdown;
}

[Serializable]
public class StoreItem
{
    public StoreItem()
    {

    }
    /// <summary>
    /// LocalizedName starts as a copy of the unique name.
    /// </summary>
    public StoreItem(int id, string name)
    {
        UniqueName = name;
        ID = id;
        LocalizedName = UniqueName;
    }
    public int ID;
    public string UniqueName;
    public string LocalizedName;
    public List<RCR> Rewards = new List<RCR>();
    public List<RCR> Costs = new List<RCR>();
    public List<RCR> Requirements = new List<RCR>();
    public override string ToString()
    {
        // Only the first cost is shown, and an item with no costs prints "0 of None".
        return ID.ToString() + " - " + UniqueName + " - Cost: " + (Costs.Count > 0 ? Costs[0].Quantity.ToString () : "0" ) + " of " + (Costs.Count > 0 ? Costs[0].ID.ToString() : "None");
    }

    public string GetLocalizedName()
    {
        return LocalizedName;
    }

    public string GetLocalizedCurrencyCost()
    {
        string localizedString = null;
        // A string from the purchase manager takes precedence; the Currency cost below is only the
        // fallback when that call returns null.
        localizedString = PurchaseManager.Instance.GetLocalizedCostString(this);
        if (localizedString != null)
        {
            return localizedString;
        }

        // The Currency quantity is in hundredths. For example, 199 becomes 1.99, and "C2" formats
        // it under the current culture, giving "$1.99" in en-US. An item with no Currency cost
        // reads "FREE".
        for (int i = 0; i < Costs.Count; i++)
        {
            if (Costs[i].ID == RCRID.Currency)
            {
                localizedString = (Costs[i].Quantity* 0.01f).ToString("C2");
                return localizedString;
            }
        }
        return "FREE";
    }
    public int GetAmountOfRewardType( RCRID type )
    {
        // Returns the first matching entry only, so two entries with the same ID are not summed.
        for (int i = 0; i < Rewards.Count; i++ )
        {
            if (Rewards[i].ID == type) return Rewards[i].Quantity;
        }
        return 0; // Reward not found.
    }
    public int GetAmountOfCostType( RCRID type )
    {
        for (int i = 0; i < Costs.Count; i++)
        {
            if (Costs[i].ID == type) return Costs[i].Quantity;
        }
        return 0; // Cost not found.
    }
    public bool CostsRealMoney()
    {
        // True only for a positive Currency cost; a Currency entry of 0 counts as not costing real
        // money.
        return GetAmountOfCostType(RCRID.Currency) > 0;
    }
}

[Serializable]
public class RCR
{
    public RCR()
    {

    }
    public RCR(RCRID id, int qty)
    {
        ID = id;
        Quantity = qty;
    }
    public RCRID ID;
    public int Quantity;

    public override string ToString()
    {
        return ID.ToString() + " x " + Quantity;
    }
}
