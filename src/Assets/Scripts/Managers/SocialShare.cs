/*
 * Builds a quote's share text from its phrase data and sends it to the device's share sheet or,
 * for Twitter and Pinterest, opens that site's share page in the browser. Shared records the share
 * in the save counters and telemetry; on the share sheet this waits for the sheet's callback,
 * while a site page counts as shared as soon as it is opened.
 */
using System;
using UnityEngine;

/// <summary>
/// Sharing a quote: to the device's share sheet or straight to a social site's share page.
/// </summary>
public static class SocialShare
{
    private static string QuoteText(PhraseData data)
    {
        // Full is used over Phrase when present, and '^' marks become spaces: Phrase "Be^kind"
        // with Source "X" gives "Be kind" - X, the text inside quote marks.
        string text = string.IsNullOrEmpty(data.Full) ? data.Phrase : data.Full;
        return "\"" + text.Replace('^', ' ') + "\"" + (string.IsNullOrEmpty(data.Source) ? string.Empty : " - " + data.Source);
    }

    private static void Shared(PhraseData data, SocialPlatform platform, string activity, string source)
    {
        SaveUtils.IncTotalShareCount();
        SaveUtils.SetSharedQuote();
        TelemetryManager.ProcessShareQuote(data, platform, activity, source);
    }

    public static void ShareQuote(long quoteId, string source)
    {
        PhraseData data = QuoteManager.Instance.GetQuoteById(quoteId).Data;
        string message = QuoteText(data);
        if (Game.Instance.Tuning != null && !string.IsNullOrEmpty(Game.Instance.Tuning.URL.OtherMediaMessage))
        {
            message += " " + Game.Instance.Tuning.URL.OtherMediaMessage;
        }
        ShareSheet(data, message, SocialPlatform.Other, "ShareSheet", source);
    }

    // The device's share sheet: the quote counts as shared once the sheet was shown.
    private static void ShareSheet(PhraseData data, string message, SocialPlatform platform, string activity, string source)
    {
        NativeShareSheet.ShareText(message, delegate(bool shown)
        {
            if (shown)
            {
                Shared(data, platform, activity, source);
            }
        });
    }

    public static void ShareQuoteDirect(long quoteId, string type, string source)
    {
        PhraseData data = QuoteManager.Instance.GetQuoteById(quoteId).Data;
        SocialPlatform platform = SocialPlatform.Other;
        try
        {
            // Matched without regard to case; a type that names no SocialPlatform member stays
            // Other and goes to the share sheet.
            platform = (SocialPlatform)Enum.Parse(typeof(SocialPlatform), type, true);
        }
        catch (ArgumentException)
        {
        }
        // Escaped once here for the URL query; the share-sheet branch builds the text again
        // without escaping.
        string text = Uri.EscapeDataString(QuoteText(data));
        string link = Game.Instance.Tuning != null ? Game.Instance.Tuning.URL.InviteFriendsURL : string.Empty;
        switch (platform)
        {
            case SocialPlatform.Twitter:
                Application.OpenURL("https://twitter.com/intent/tweet?text=" + text + "&url=" + Uri.EscapeDataString(link ?? string.Empty));
                break;
            case SocialPlatform.Pinterest:
                Application.OpenURL("https://www.pinterest.com/pin/create/button/?description=" + text + "&url=" + Uri.EscapeDataString(link ?? string.Empty));
                break;
            default:
                // The sheet gets the bare quote without OtherMediaMessage, and the caller's type
                // is reported as its activity.
                ShareSheet(data, QuoteText(data), platform, type, source);
                return;
        }
        // Counted as shared as soon as the page is opened, since the site sends no answer back.
        Shared(data, platform, type, source);
    }
}
