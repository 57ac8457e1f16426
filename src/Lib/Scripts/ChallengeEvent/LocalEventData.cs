/*
 * Saves a player's progress in one event: the event name, current tier and level, whether a prize
 * is ready, a gate time, and per-tier level states. ParseJson reads the saved JSON and builds
 * TiersData through LocalTierData.ParseJsonObject and AddTier. ToJson writes the same keys, so the
 * two methods must be kept in step. CompletedLevels totals the completed levels over all tiers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChallengeEvent
{
    public class LocalEventData
    {
        public string EventName;
        public LocalTierData[] TiersData;

        public DateTime GateTime;
        public int CurrentTier;
        public int CurrentLevel;
        public bool PrizeReady;

        public LocalEventData()
        {
            EventName = "none";
            // The default gate is the moment of construction; ParseJson keeps it when the saved
            // data has no GateTime key.
            GateTime = DateTime.Now;
        }

        public static LocalEventData ParseJson(string json)
        {
            LocalEventData result = new LocalEventData();

            Dictionary<string, object> dict = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(json);

            if (dict == null)
            {
                Debug.LogError("[LocalEventData]: Unable to parse json: " + json);
                return result;
            }

            // Name, Tier and Level must be present; PrizeReady, GateTime and Tiers are optional
            // and are checked with ContainsKey first.
            result.EventName = dict["Name"] as string;

            // On a failed parse, int.TryParse writes 0 into the field.
            if (!int.TryParse(dict["Tier"] as string, out result.CurrentTier))
            {
                Debug.LogError("[LocalEvent]: Unable to parse int");
            }

            if (!int.TryParse(dict["Level"] as string, out result.CurrentLevel))
            {
                Debug.LogError("[LocalEvent]: Unable to parse int");
            }

            if (dict.ContainsKey("PrizeReady"))
            {
                // The comparison is done in lower case because ToJson writes bool.ToString(),
                // which gives 'True' or 'False'.
                result.PrizeReady = (dict["PrizeReady"] as string).ToLower() == "true" ? true : false;
            }

            if (dict.ContainsKey("GateTime"))
            {
                // ToJson writes GateTime with DateTime.ToString() in the current culture, and this
                // reads it back in the current culture, so reading relies on the same culture used
                // for writing. On failure, TryParse sets the field to DateTime.MinValue.
                if (!DateTime.TryParse(dict["GateTime"] as string, out result.GateTime))
                {
                    Debug.LogError("[LocalData]: Unable to parse datetime");
                }
            }

            if (dict.ContainsKey("Tiers"))
            {
                object[] tiersjson = dict["Tiers"] as object[];
                // Tiers are appended one at a time, so "Tiers":[] leaves TiersData null, and
                // ToJson then leaves the key out.
                for (int i = 0; i < tiersjson.Length; ++i)
                {
                    result.AddTier(LocalTierData.ParseJsonObject(tiersjson[i]));
                }
            }

            return result;
        }

        /// <summary>
        /// Sums the COMPLETE count of each tier: tiers with 2 and 3 completed levels give 5. No
        /// tiers gives 0.
        /// </summary>
        public int CompletedLevels()
        {
            int total = 0;
            if (TiersData != null)
            {
                for (int i = 0; i < TiersData.Length; ++i)
                {
                    total += TiersData[i].Completed();
                }
            }

            return total;
        }

        /// <summary>
        /// Grows the array by one copy per call, so TiersData stays exactly as long as the number
        /// of tiers added.
        /// </summary>
        public void AddTier(LocalTierData tier)
        {
            if (TiersData == null)
            {
                TiersData = new LocalTierData[] { tier };
            }
            else
            {
                LocalTierData[] newTiers = new LocalTierData[TiersData.Length + 1];
                TiersData.CopyTo(newTiers, 0);
                newTiers[TiersData.Length] = tier;
                TiersData = newTiers;
            }
        }

        /// <summary>
        /// Removes only the last tier; a null or empty array stays unchanged.
        /// </summary>
        public void RemoveTier()
        {
            if (TiersData == null || TiersData.Length == 0)
                return;

            LocalTierData[] newTiers = new LocalTierData[TiersData.Length - 1];
            for (int i = 0; i < TiersData.Length - 1; ++i)
            {
                newTiers[i] = TiersData[i];
            }

            TiersData = newTiers;
        }

        public string ToJson()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("{\n");
            sb.Append("\t\"Name\":\"" + EventName + "\"" + ",\n");
            sb.Append("\t\"Tier\":\"" + CurrentTier.ToString() + "\"" + ",\n");
            sb.Append("\t\"Level\":\"" + CurrentLevel.ToString() + "\"" + ",\n");
            sb.Append("\t\"PrizeReady\":\"" + PrizeReady.ToString() + "\"" + ",\n");
            // No trailing comma here, because the Tiers entry adds its own leading comma when it
            // is present.
            sb.Append("\t\"GateTime\":\"" + GateTime.ToString() + "\"");
            if (TiersData != null)
            {
                sb.Append(",\n\t\"Tiers\":[\n");
                for (int i = 0; i < TiersData.Length; ++i)
                {
                    if (i == 0)
                        sb.Append(TiersData[i].ToJson());
                    else
                        sb.Append(",\n" + TiersData[i].ToJson());
                }
                sb.Append("\n]");
            }
            sb.Append("\n}");

            return sb.ToString();
        }
    }
}
