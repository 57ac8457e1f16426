/*
 * Holds the text, sprites and colors of a challenge banner and converts them to and from JSON.
 * ParseJson deserializes a string with JsonFx, and ParseJsonObject takes a dictionary that such a
 * reader has already produced, for example a nested object. Both start from the constructor
 * defaults, look up sprites by name through ChallengeManager.GetAsset and read colors as HTML hex
 * strings. ToJson writes the same keys back, with colors as '#' plus RGBA hex and sprites by name,
 * so its output can be fed to ParseJson.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChallengeEvent
{
    public class BannerLayout
    {
        /// <summary>
        /// Null when no sprite name was given; ToJson then writes an empty name, which the parsers
        /// skip, so a null sprite round-trips to null.
        /// </summary>
        public Sprite PortalSprite;
        public Sprite GiftSprite;
        public string UpperText;
        public string LowerText;
        public Color BaseColor;
        public Color SubColor;
        public Color GradientColor;
        public Color PlayColor;
        public Color UpperTextColor;
        public Color LowerTextColor;

        /// <summary>
        /// Defaults returned when the input is not a JSON object; the gradient default is parsed
        /// from an HTML hex string rather than taken from a Color constant.
        /// </summary>
        public BannerLayout()
        {
            UpperText = "PLAY NOW";
            LowerText = "CHALLENGE";
            BaseColor = Color.white;
            SubColor = Color.white;
            ColorUtility.TryParseHtmlString("#7979799B", out GradientColor);
            PlayColor = Color.white;
            UpperTextColor = Color.black;
            LowerTextColor = Color.black;
        }

        public static BannerLayout ParseJson(string json)
        {
            BannerLayout bannerLayout = new BannerLayout();

            // Every key read below must be present, because the dictionary indexer throws for a
            // missing key instead of leaving the default.
            Dictionary<string, object> dict = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(json);

            if (dict == null)
            {
                /* If json is corrupted then use defaults */
                Debug.LogError("[BannerLayout]: Unable to parse json: " + json);
                return bannerLayout;
            }

            // An empty or non-string value leaves the sprite null; any other name is resolved as
            // an asset through ChallengeManager.
            string spriteName = dict["PortalSprite"] as string;
            if (!string.IsNullOrEmpty(spriteName))
                bannerLayout.PortalSprite = ChallengeManager.GetAsset<Sprite>(spriteName);

            spriteName = dict["GiftSprite"] as string;
            if (!string.IsNullOrEmpty(spriteName))
                bannerLayout.GiftSprite = ChallengeManager.GetAsset<Sprite>(spriteName);

            // 'as string' gives null for a non-string value, and that null replaces the default
            // text.
            bannerLayout.UpperText = dict["UpperText"] as string;

            bannerLayout.LowerText = dict["LowerText"] as string;

            // The color field is passed as an out argument, so it is overwritten even when parsing
            // fails; a bad value does not keep the constructor default and only shows up in the
            // log.
            if (!ColorUtility.TryParseHtmlString(dict["BaseColor"] as string, out bannerLayout.BaseColor))
            {
                Debug.LogError("[BannerLayout]: unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["SubColor"] as string, out bannerLayout.SubColor))
            {
                Debug.LogError("[BannerLayout]: unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["GradientColor"] as string, out bannerLayout.GradientColor))
            {
                Debug.LogError("[BannerLayout]: unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["PlayColor"] as string, out bannerLayout.PlayColor))
            {
                Debug.LogError("[BannerLayout]: unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["UpperTextColor"] as string, out bannerLayout.UpperTextColor))
            {
                Debug.LogError("[BannerLayout]: unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["LowerTextColor"] as string, out bannerLayout.LowerTextColor))
            {
                Debug.LogError("[BannerLayout]: unable to parse color");
            }

            return bannerLayout;
        }

        public static BannerLayout ParseJsonObject(object json)
        {
            BannerLayout bannerLayout = new BannerLayout();

            // Expects the object form a JsonFx reader gives for a JSON object; anything else falls
            // back to defaults. The rest mirrors ParseJson, so a key change has to be made in both
            // methods.
            Dictionary<string, object> dict = json as Dictionary<string, object>;

            if (dict == null)
            {
                /* If json is corrupted then use defaults */
                Debug.LogError("[BannerLayout]: Unable to parse json object");
                return bannerLayout;
            }

            string spriteName = dict["PortalSprite"] as string;
            if (!string.IsNullOrEmpty(spriteName))
                bannerLayout.PortalSprite = ChallengeManager.GetAsset<Sprite>(spriteName);

            spriteName = dict["GiftSprite"] as string;
            if (!string.IsNullOrEmpty(spriteName))
                bannerLayout.GiftSprite = ChallengeManager.GetAsset<Sprite>(spriteName);

            bannerLayout.UpperText = dict["UpperText"] as string;

            bannerLayout.LowerText = dict["LowerText"] as string;

            if (!ColorUtility.TryParseHtmlString(dict["BaseColor"] as string, out bannerLayout.BaseColor))
            {
                Debug.LogError("[BannerLayout]: unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["SubColor"] as string, out bannerLayout.SubColor))
            {
                Debug.LogError("[BannerLayout]: unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["GradientColor"] as string, out bannerLayout.GradientColor))
            {
                Debug.LogError("[BannerLayout]: unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["PlayColor"] as string, out bannerLayout.PlayColor))
            {
                Debug.LogError("[BannerLayout]: unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["UpperTextColor"] as string, out bannerLayout.UpperTextColor))
            {
                Debug.LogError("[BannerLayout]: unable to parse color");
            }

            if (!ColorUtility.TryParseHtmlString(dict["LowerTextColor"] as string, out bannerLayout.LowerTextColor))
            {
                Debug.LogError("[BannerLayout]: unable to parse color");
            }

            return bannerLayout;
        }

        public string ToJson()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("{\n");
            // Sprites are stored by asset name, which is what the GetAsset lookup in the parsers
            // expects.
            sb.Append("\t\"PortalSprite\":\"" + (PortalSprite == null ? string.Empty : PortalSprite.name) + "\",\n");
            sb.Append("\t\"GiftSprite\":\"" + (GiftSprite == null ? string.Empty : GiftSprite.name) + "\",\n");
            // Text is placed between quotes exactly as it stands.
            sb.Append("\t\"UpperText\":\"" + UpperText + "\",\n");
            sb.Append("\t\"LowerText\":\"" + LowerText + "\",\n");
            // ToHtmlStringRGBA returns the hex digits without a '#', so the '#' is added here to
            // produce the form TryParseHtmlString reads back.
            sb.Append("\t\"BaseColor\":\"#" + ColorUtility.ToHtmlStringRGBA(BaseColor) + "\",\n");
            sb.Append("\t\"SubColor\":\"#" + ColorUtility.ToHtmlStringRGBA(SubColor) + "\",\n");
            sb.Append("\t\"GradientColor\":\"#" + ColorUtility.ToHtmlStringRGBA(GradientColor) + "\",\n");
            sb.Append("\t\"PlayColor\":\"#" + ColorUtility.ToHtmlStringRGBA(PlayColor) + "\",\n");
            sb.Append("\t\"UpperTextColor\":\"#" + ColorUtility.ToHtmlStringRGBA(UpperTextColor) + "\",\n");
            // The last entry has no trailing comma, and the closing brace follows.
            sb.Append("\t\"LowerTextColor\":\"#" + ColorUtility.ToHtmlStringRGBA(LowerTextColor) + "\"\n");
            sb.Append("}");

            return sb.ToString();
        }
    }
}
