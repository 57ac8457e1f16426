/*
 * Holds the three colors of the post-game screen and converts them to and from JSON. ParseJson
 * deserializes a string, and ParseJsonObject takes an already-deserialized dictionary. Both start
 * from the constructor defaults, return them untouched when the input is not a JSON object, and
 * read Main, Sub and Highlight as HTML hex strings. ToJson writes the same keys as '#' plus RGBA
 * hex, which both parsers read back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChallengeEvent
{
    public class PostgameLayout
    {
        public Color Main;
        public Color Sub;
        public Color Highlight;

        /// <summary>
        /// Defaults that are kept only when the input is not a JSON object.
        /// </summary>
        public PostgameLayout()
        {
            Main = Color.white;
            Sub = Color.black;
            Highlight = Color.gray;
        }

        public static PostgameLayout ParseJson(string json)
        {
            PostgameLayout postgameLayout = new PostgameLayout();

            Dictionary<string, object> dict = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(json);

            if (dict == null)
            {
                /* If json is corrupted then use defaults */
                Debug.LogError("[PostgameLayout]: Unable to parse json: " + json);
                return postgameLayout;
            }

            // All three keys must exist, since the indexer throws for a missing one. A value that
            // fails to parse is logged, and because the field is an out argument it then holds
            // what TryParseHtmlString wrote rather than the default.
            if (!ColorUtility.TryParseHtmlString(dict["Main"] as string, out postgameLayout.Main))
            {
                Debug.LogError("[PostgameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["Sub"] as string, out postgameLayout.Sub))
            {
                Debug.LogError("[PostgameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["Highlight"] as string, out postgameLayout.Highlight))
            {
                Debug.LogError("[PostgameLayout]: Unable to parse color");
            }

            return postgameLayout;
        }

        public static PostgameLayout ParseJsonObject(object json)
        {
            PostgameLayout postgameLayout = new PostgameLayout();

            // The body below repeats ParseJson, so any key change has to go into both methods.
            Dictionary<string, object> dict = json as Dictionary<string, object>;

            if (dict == null)
            {
                /* If json is corrupted then use defaults */
                Debug.LogError("[PostgameLayout]: Unable to parse json object");
                return postgameLayout;
            }

            if (!ColorUtility.TryParseHtmlString(dict["Main"] as string, out postgameLayout.Main))
            {
                Debug.LogError("[PostgameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["Sub"] as string, out postgameLayout.Sub))
            {
                Debug.LogError("[PostgameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["Highlight"] as string, out postgameLayout.Highlight))
            {
                Debug.LogError("[PostgameLayout]: Unable to parse color");
            }

            return postgameLayout;
        }

        public string ToJson()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("{\n");
            // ToHtmlStringRGBA returns no '#', so it is prepended to match the parsers.
            sb.Append("\t\"Main\":\"#" + ColorUtility.ToHtmlStringRGBA(Main) + "\",\n");
            sb.Append("\t\"Sub\":\"#" + ColorUtility.ToHtmlStringRGBA(Sub) + "\",\n");
            // The last entry ends without a comma before the closing brace.
            sb.Append("\t\"Highlight\":\"#" + ColorUtility.ToHtmlStringRGBA(Highlight) + "\"");
            sb.Append("\n}");

            return sb.ToString();
        }
    }
}
