using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class QuoteBrowserTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture mServer;

    public QuoteBrowserTests(ServerFixture server)
    {
        mServer = server;
    }

    // Levels 1, 2 and 4 beaten (slice 2 themed Nature) reach the game as its server copy of the progress; the browser lists
    // their quotes only, a favourite and a like survive a restart, a Facebook share reports the stand-in's cancel.
    [Fact]
    public void BrowserListsBeatenQuotesAndKeepsFavouritesAcrossRestart()
    {
        PlayerRun first = PlayerRun.Play("wait 10", mServer.Url);
        mServer.PutProfile(first.User, "{\"level_scores\":{\"1\":12584912,\"2\":12584912,\"4\":12584912},\"packs\":{\"0:1\":2}}");
        const string Open = "wait 20;click UICanvas/MapHUD/BottomContent/QuoteJournalContainer;wait 3;";
        // Favourite the second thumbnail (quote 2), open the first (quote 1), like it, share it on Facebook.
        PlayerRun run = PlayerRun.Play(Open + "touch 962 1118;wait 1;touch 287 1329;wait 2;touch 540 423;wait 1;touch 329 204;wait 1;screen", mServer.Url, first.SaveFolder);
        Assert.Contains("\"Well begun is half done.\"  UICanvas/QuoteBrowserDialog/DetailUI", run.Screen);
        Assert.Contains("\"- Aristotle\"", run.Screen);
        Assert.Contains("\"121\"  UICanvas/QuoteBrowserDialog/DetailUI/PerLevelUI/DetailLikeCountText", run.Screen);
        Assert.DoesNotContain("Benjamin Franklin\"  UICanvas/QuoteBrowserDialog", run.Screen);
        Assert.Contains("[FacebookManager]: Share of quote 1 cancelled", run.Log);

        PlayerRun again = PlayerRun.Play(Open + "click UICanvas/QuoteBrowserDialog/Header/FavoritesButton;wait 2;screen", mServer.Url, first.SaveFolder);
        string[] likes = Regex.Matches(again.Screen, "\"(\\d+)\"  UICanvas/QuoteBrowserDialog/.*LikeCountText").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(new[] { "121", "1" }, likes);
    }
}
