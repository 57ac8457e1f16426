/*
 * Holds a challenge event's definition: its name, its ordered tiers and layout sections for the
 * display, pregame, postgame and banner screens. It converts the definition to and from JSON.
 * ParseJson fills only the keys present and hands each tier and layout to its own parser. ToJson
 * writes the same key names back and skips null sections. Add and Remove grow and shrink the tier
 * array by one at its end.
 */
using Pathfinding.Serialization.JsonFx;

using System.Collections.Generic;
using System.Text;

namespace ChallengeEvent
{
    public class EventData
    {
        public string EventName;
        public EventTier[] Tiers;

        public DisplayLayout DisplayLayout;
        public PregameLayout PregameLayout;
        public PostgameLayout PostgameLayout;
        public BannerLayout BannerLayout;

        public EventData() { }

        /// <summary>
        /// Returns an empty EventData, not null, when the deserializer yields no dictionary. Keys
        /// absent from the JSON leave their fields null, including Tiers.
        /// </summary>
        public static EventData ParseJson(string json)
        {
            EventData data = new EventData();

            var jsonDict = JsonReader.Deserialize<Dictionary<string, object>>(json);

            if (jsonDict == null)
            {
                UnityEngine.Debug.LogError("[EventData]: Unable to parse json: " + json);
                return data;
            }

            if (jsonDict.ContainsKey("Tiers"))
            {
                // Tiers is read as an array and each element is parsed in order, so a tier's
                // position in the file is its tier index.
                var Tiers = jsonDict["Tiers"] as object[];
                data.Tiers = new EventTier[Tiers.Length];

                for (int i = 0; i < Tiers.Length; i++)
                    data.Tiers[i] = EventTier.ParseJsonObject(Tiers[i]);
            }

            if (jsonDict.ContainsKey("Name"))
            {
                data.EventName = jsonDict["Name"] as string;
            }

            if (jsonDict.ContainsKey("Display"))
            {
                data.DisplayLayout = ChallengeEvent.DisplayLayout.ParseJsonObject(jsonDict["Display"]);
            }

            if (jsonDict.ContainsKey("Pregame"))
            {
                data.PregameLayout = ChallengeEvent.PregameLayout.ParseJsonObject(jsonDict["Pregame"]);
            }

            if (jsonDict.ContainsKey("Postgame"))
            {
                data.PostgameLayout = ChallengeEvent.PostgameLayout.ParseJsonObject(jsonDict["Postgame"]);
            }

            if (jsonDict.ContainsKey("Banner"))
            {
                data.BannerLayout = ChallengeEvent.BannerLayout.ParseJsonObject(jsonDict["Banner"]);
            }

            return data;
        }

        /// <summary>
        /// TierSize and TotalLevelCount read Tiers directly. Tiers with 3, 4 and 5 levels give
        /// TierSize 3 and TotalLevelCount 12.
        /// </summary>
        public int TierSize
        {
            get { return Tiers.Length; }
        }

        public int TotalLevelCount
        {
            get
            {
                int count = 0;
                for(int i = 0; i < Tiers.Length; ++i)
                {
                    count += Tiers[i].LevelCount;
                }
                return count;
            }
        }

        /// <summary>
        /// Copies into an array one longer and appends a new EventTier; when Tiers is null, it
        /// starts a one-element array.
        /// </summary>
        public void Add()
        {
            if (Tiers == null)
            {
                Tiers = new EventTier[] { new EventTier() };
                return;
            }
            EventTier[] tier = new EventTier[Tiers.Length + 1];
            Tiers.CopyTo(tier, 0);
            tier[Tiers.Length] = new EventTier();

            Tiers = tier;
        }

        /// <summary>
        /// Drops the last tier by copying all the others; a null or empty array is left as it is.
        /// </summary>
        public void Remove()
        {
            if (Tiers == null || Tiers.Length == 0)
                return;

            EventTier[] tier = new EventTier[Tiers.Length - 1];
            for (int i = 0; i < Tiers.Length - 1; ++i)
            {
                tier[i] = Tiers[i];
            }

            Tiers = tier;
        }

        /// <summary>
        /// Builds the text by hand. Name always comes first, so every later section starts with a
        /// comma, and the Tiers array and each layout are written only when non-null.
        /// </summary>
        public string ToJson()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("{\n");

            builder.Append("\t\"Name\":\"" + EventName + "\"");

            if (Tiers != null)
            {
                builder.Append(",\n\t\"Tiers\":[\n");

                for (int i = 0; i < Tiers.Length; i++)
                {
                    if (i == 0)
                        builder.Append(Tiers[i].ToJson());
                    else
                        builder.Append(",\n" + Tiers[i].ToJson());
                }

                builder.Append("\n]");
            }

            if (DisplayLayout != null)
            {
                builder.Append(",\n\t\"Display\":" + DisplayLayout.ToJson());
            }

            if (PregameLayout != null)
            {
                builder.Append(",\n\t\"Pregame\":" + PregameLayout.ToJson());
            }

            if (PostgameLayout != null)
            {
                builder.Append(",\n\t\"Postgame\":" + PostgameLayout.ToJson());
            }

            if (BannerLayout != null)
            {
                builder.Append(",\n\t\"Banner\":" + BannerLayout.ToJson());
            }

            builder.Append("\n}");

            return builder.ToString();
        }
    }
}
