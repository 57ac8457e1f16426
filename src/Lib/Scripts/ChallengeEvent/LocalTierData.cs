/*
 * Holds the level states of one tier and whether its reward is unlocked. ParseJsonObject reads the
 * JSON, and ToJson writes it with the states as name strings. Completed counts the COMPLETE levels
 * and EventsCompleted checks that every level is complete. AddState and RemoveState grow or shrink
 * the array at its end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChallengeEvent
{
    public class LocalTierData
    {
        public EventObject.State[] LevelStates;
        public bool RewardUnlocked;

        public LocalTierData()
        {
            RewardUnlocked = false;
        }

        public static LocalTierData ParseJsonObject(object json)
        {
            LocalTierData result = new LocalTierData();

            Dictionary<string, object> dict = json as Dictionary<string, object>;

            if (dict == null)
            {
                Debug.LogError("[LocalTierData]: Unable to parse json object");
                return result;
            }

            // Reward is required and must be a string that bool.Parse accepts, such as the 'True'
            // that ToJson writes; anything else throws.
            result.RewardUnlocked = bool.Parse(dict["Reward"] as string);

            if (dict.ContainsKey("States"))
            {
                var states = dict["States"] as object[];
                for (int i = 0; i < states.Length; ++i)
                {
                    string stateStr = states[i] as string;
                    // Matches the string against the names of State values 0 to 3. A string that
                    // matches none of them is dropped, so LevelStates can end up shorter than the
                    // JSON list, and it stays null if nothing matched.
                    for (int j = 0; j <= 3; ++j)
                    {
                        if (stateStr == ((EventObject.State)j).ToString())
                        {
                            result.AddState((EventObject.State)j);
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A null LevelStates counts as 0 completed levels.
        /// </summary>
        public int Completed()
        {
            int completed = 0;
            if (LevelStates != null)
            {
                for (int i = 0; i < LevelStates.Length; ++i)
                {
                    if (LevelStates[i] == EventObject.State.COMPLETE)
                        ++completed;
                }
            }

            return completed;
        }

        /// <summary>
        /// True when every state is COMPLETE, and also for an empty array; LevelStates must not be
        /// null here.
        /// </summary>
        public bool EventsCompleted()
        {
            for (int i = 0; i < LevelStates.Length; ++i)
            {
                if (LevelStates[i] != EventObject.State.COMPLETE)
                    return false;
            }

            return true;
        }

        public void AddState(EventObject.State state)
        {
            if (LevelStates == null)
            {
                LevelStates = new EventObject.State[] { state };
            }
            else
            {
                EventObject.State[] newStates = new EventObject.State[LevelStates.Length + 1];
                LevelStates.CopyTo(newStates, 0);
                newStates[LevelStates.Length] = state;
                LevelStates = newStates;
            }
        }

        /// <summary>
        /// Drops only the last state; a null or empty array is left as is.
        /// </summary>
        public void RemoveState()
        {
            if (LevelStates == null || LevelStates.Length == 0)
                return;

            EventObject.State[] newStates = new EventObject.State[LevelStates.Length - 1];
            for (int i = 0; i < LevelStates.Length - 1; ++i)
            {
                newStates[i] = LevelStates[i];
            }

            LevelStates = newStates;
        }

        public string ToJson()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("{\n");
            sb.Append("\t\"Reward\":\"" + RewardUnlocked.ToString() + "\"" + ",\n");
            sb.Append("\t\"States\":[" + "\n");
            // LevelStates must be set before this runs. Each state is written by name, which is
            // the form ParseJsonObject matches against.
            for (int i = 0; i < LevelStates.Length; ++i)
            {
                if (i == 0)
                    sb.Append("\t\t" + "\"" + LevelStates[i].ToString() + "\"");
                else
                    sb.Append(",\n" + "\t\t" + "\"" + LevelStates[i].ToString() + "\"");
            }
            sb.Append("\n" + "]");
            sb.Append("\n}");

            return sb.ToString();
        }
    }
}
