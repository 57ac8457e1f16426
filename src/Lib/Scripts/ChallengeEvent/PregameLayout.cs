/*
 * Holds the thirteen colors of the pre-game screen, covering the main background corners, the
 * header, the objective panel, the booster text and the button, and converts them to and from
 * JSON. The JSON keys are shorter than the field names, for example MainUpper for
 * MainUpperLeftColor and Stars for HeaderStarFillColor. ParseJson, ParseJsonObject and ToJson each
 * spell out the same mapping, so a renamed key has to change in all three. ParseJson parses with
 * ColorUtility and logs failures, while ParseJsonObject goes through Utils.HexToColor instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChallengeEvent
{
    public class PregameLayout
    {
        /// <summary>
        /// Read from and written to the 'MainUpper' key.
        /// </summary>
        public Color MainUpperLeftColor;
        /// <summary>
        /// Read from and written to the 'MainLower' key.
        /// </summary>
        public Color MainLowerRightColor;
        /// <summary>
        /// The header fields use the keys HeaderText, ScoreText, BannerInner, BannerOuter,
        /// ScorePanel and Stars, in the order the fields are declared.
        /// </summary>
        public Color HeaderTextColor;
        public Color HeaderScoreTextColor;
        public Color HeaderBannerInnerColor;
        public Color HeaderBannerOuterColor;
        public Color HeaderScorePanelColor;
        public Color HeaderStarFillColor;
        /// <summary>
        /// The keys ObjectivePanel, ObjectiveText, BoosterText, Button and ButtonIcon are these
        /// field names without the Color suffix.
        /// </summary>
        public Color ObjectivePanelColor;
        public Color ObjectiveTextColor;
        public Color BoosterTextColor;
        public Color ButtonColor;
        public Color ButtonIconColor;

        /// <summary>
        /// Defaults that survive only when the input is not a JSON object; once a dictionary is
        /// found, every key is read and overwrites its field.
        /// </summary>
        public PregameLayout()
        {
            MainUpperLeftColor = Color.gray;
            MainLowerRightColor = Color.gray;
            HeaderTextColor = Color.white;
            HeaderScoreTextColor = Color.black;
            HeaderBannerInnerColor = Color.white;
            HeaderBannerOuterColor = Color.gray;
            HeaderScorePanelColor = Color.white;
            HeaderStarFillColor = Color.gray;
            ObjectivePanelColor = Color.white;
            ObjectiveTextColor = Color.black;
            BoosterTextColor = Color.white;
            ButtonColor = Color.black;
            ButtonIconColor = Color.white;
        }

        public static PregameLayout ParseJson(string json)
        {
            PregameLayout pregameLayout = new PregameLayout();

            // JsonFx turns a JSON object into a string-keyed dictionary whose values are read
            // below as strings.
            Dictionary<string, object> dict = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(json);

            if (dict == null)
            {
                /* If json is corrupted then use defaults */
                Debug.LogError("[PregameLayout]: Unable to parse json: " + json);
                return pregameLayout;
            }

            // Each of the thirteen keys must exist, since the indexer throws for a missing one. A
            // value that fails to parse is logged, and because of the out argument the field then
            // holds what TryParseHtmlString wrote, not the default.
            if (!ColorUtility.TryParseHtmlString(dict["MainUpper"] as string, out pregameLayout.MainUpperLeftColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["MainLower"] as string, out pregameLayout.MainLowerRightColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["HeaderText"] as string, out pregameLayout.HeaderTextColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["ScoreText"] as string, out pregameLayout.HeaderScoreTextColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["BannerInner"] as string, out pregameLayout.HeaderBannerInnerColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["BannerOuter"] as string, out pregameLayout.HeaderBannerOuterColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["ScorePanel"] as string, out pregameLayout.HeaderScorePanelColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["Stars"] as string, out pregameLayout.HeaderStarFillColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["ObjectivePanel"] as string, out pregameLayout.ObjectivePanelColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["ObjectiveText"] as string, out pregameLayout.ObjectiveTextColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["BoosterText"] as string, out pregameLayout.BoosterTextColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["Button"] as string, out pregameLayout.ButtonColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["ButtonIcon"] as string, out pregameLayout.ButtonIconColor))
            {
                Debug.LogError("[PregameLayout]: Unable to parse color");
            }

            // Returns even when some colors failed to parse; those failures show only in the log.
            return pregameLayout;
        }

        public static PregameLayout ParseJsonObject(object json)
        {
            PregameLayout pregameLayout = new PregameLayout();

            // Expects the dictionary a JsonFx reader gives for a JSON object, such as a nested
            // value inside a larger document.
            Dictionary<string, object> dict = json as Dictionary<string, object>;

            if (dict == null)
            {
                /* If json is corrupted then use defaults */
                Debug.LogError("[PregameLayout]: Unable to parse json object");
                return pregameLayout;
            }

            // Colors here come from Utils.HexToColor, which returns a Color and reports no failure
            // to this method. The strings it receives are those ToJson writes: a '#' followed by
            // the RGBA hex digits.
            pregameLayout.MainUpperLeftColor = Utils.HexToColor(dict["MainUpper"] as string);

            pregameLayout.MainLowerRightColor = Utils.HexToColor(dict["MainLower"] as string);

            pregameLayout.HeaderTextColor = Utils.HexToColor(dict["HeaderText"] as string);

            pregameLayout.HeaderScoreTextColor = Utils.HexToColor(dict["ScoreText"] as string);

            pregameLayout.HeaderBannerInnerColor = Utils.HexToColor(dict["BannerInner"] as string);

            pregameLayout.HeaderBannerOuterColor = Utils.HexToColor(dict["BannerOuter"] as string);

            pregameLayout.HeaderScorePanelColor = Utils.HexToColor(dict["ScorePanel"] as string);

            pregameLayout.HeaderStarFillColor = Utils.HexToColor(dict["Stars"] as string);

            pregameLayout.ObjectivePanelColor = Utils.HexToColor(dict["ObjectivePanel"] as string);

            pregameLayout.ObjectiveTextColor = Utils.HexToColor(dict["ObjectiveText"] as string);

            pregameLayout.BoosterTextColor = Utils.HexToColor(dict["BoosterText"] as string);

            pregameLayout.ButtonColor = Utils.HexToColor(dict["Button"] as string);

            pregameLayout.ButtonIconColor = Utils.HexToColor(dict["ButtonIcon"] as string);

            return pregameLayout;
        }

        public string ToJson()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("{\n");
            // ToHtmlStringRGBA omits the '#', so it is prepended to give the form
            // TryParseHtmlString reads in ParseJson.
            sb.Append("\t\"MainUpper\":\"#" + ColorUtility.ToHtmlStringRGBA(MainUpperLeftColor) + "\",\n");
            sb.Append("\t\"MainLower\":\"#" + ColorUtility.ToHtmlStringRGBA(MainLowerRightColor) + "\",\n");
            sb.Append("\t\"HeaderText\":\"#" + ColorUtility.ToHtmlStringRGBA(HeaderTextColor) + "\",\n");
            sb.Append("\t\"ScoreText\":\"#" + ColorUtility.ToHtmlStringRGBA(HeaderScoreTextColor) + "\",\n");
            sb.Append("\t\"BannerInner\":\"#" + ColorUtility.ToHtmlStringRGBA(HeaderBannerInnerColor) + "\",\n");
            sb.Append("\t\"BannerOuter\":\"#" + ColorUtility.ToHtmlStringRGBA(HeaderBannerOuterColor) + "\",\n");
            sb.Append("\t\"ScorePanel\":\"#" + ColorUtility.ToHtmlStringRGBA(HeaderScorePanelColor) + "\",\n");
            sb.Append("\t\"Stars\":\"#" + ColorUtility.ToHtmlStringRGBA(HeaderStarFillColor) + "\",\n");
            sb.Append("\t\"ObjectivePanel\":\"#" + ColorUtility.ToHtmlStringRGBA(ObjectivePanelColor) + "\",\n");
            sb.Append("\t\"ObjectiveText\":\"#" + ColorUtility.ToHtmlStringRGBA(ObjectiveTextColor) + "\",\n");
            sb.Append("\t\"BoosterText\":\"#" + ColorUtility.ToHtmlStringRGBA(BoosterTextColor) + "\",\n");
            sb.Append("\t\"Button\":\"#" + ColorUtility.ToHtmlStringRGBA(ButtonColor) + "\",\n");
            // This is the last entry, so it has no trailing comma, and the closing brace follows
            // on its own line.
            sb.Append("\t\"ButtonIcon\":\"#" + ColorUtility.ToHtmlStringRGBA(ButtonIconColor) + "\"");
            sb.Append("\n}");

            return sb.ToString();
        }
    }
}
