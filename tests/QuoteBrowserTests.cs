using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// One server is shared by every test in this class.
/// </summary>
public class QuoteBrowserTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture mServer;

    public QuoteBrowserTests(ServerFixture server)
    {
        mServer = server;
    }

    // Levels 1, 2 and 4 beaten (slice 2 themed Nature) reach the game as its server copy of the progress; the browser lists
    // their quotes only, the detail view loads quote 1's card, a favourite and a like survive a restart, a Facebook share
    // reports the stand-in's cancel and the share sheet's Other button shares the quote.
    [Fact]
    public void BrowserListsBeatenQuotesAndKeepsFavouritesAcrossRestart()
    {
        // This run only registers a new account, so a profile can be put on it.
        PlayerRun first = PlayerRun.Play("wait 10", mServer.Url);
        mServer.PutProfile(first.User, "{\"level_scores\":{\"1\":12584912,\"2\":12584912,\"4\":12584912},\"packs\":{\"0:1\":2}}");
        const string Open = "wait 20;click UICanvas/MapHUD/BottomContent/QuoteJournalContainer;wait 3;";
        // Favourite the second thumbnail (quote 2), open the first (quote 1), like it, share it on Facebook and through the share sheet.
        PlayerRun run = PlayerRun.Play(Open + "screen;touch 962 1118;wait 1;touch 287 1329;wait 2;touch 540 423;wait 1;touch 329 204;wait 1;touch 704 204;wait 1;screen", mServer.Url, first.SaveFolder);
        // One thumbnail each for the three beaten levels.
        Assert.Equal(3, Regex.Matches(run.Screen, "UICanvas/QuoteBrowserDialog/VertScroller/VertScrollContent/QB_ThumbnailModule/Card\n").Count);
        Assert.Contains("Downloading bundle quotecards", run.Log);
        Assert.DoesNotContain("Failed loading quote with ID: 1", run.Log);
        Assert.Contains("\"121\"  UICanvas/QuoteBrowserDialog/DetailUI/PerLevelUI/DetailLikeCountText", run.Screen);
        Assert.Contains("[FacebookManager]: Share of quote 1 cancelled", run.Log);
        Assert.Contains("[ShareSheet] Share via: \"\"Well begun is half done.\" - Aristotle", run.Log);

        // Same save folder and server: a restart, which must still show what the previous run
        // favourited and liked.
        PlayerRun again = PlayerRun.Play(Open + "click UICanvas/QuoteBrowserDialog/Header/FavoritesButton;wait 2;screen", mServer.Url, first.SaveFolder);
        string[] likes = Regex.Matches(again.Screen, "\"(\\d+)\"  UICanvas/QuoteBrowserDialog/.*LikeCountText").Select(m => m.Groups[1].Value).ToArray();
        // The like counts appear in screen order in the favourites view.
        Assert.Equal(new[] { "121", "1" }, likes);
    }
}
