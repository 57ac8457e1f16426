using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class MapTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture mServer;

    public MapTests(ServerFixture server)
    {
        mServer = server;
    }

    // A new player's level 1 is open (its intro letter shows). With level 1 won on the account (as on another device), a tap
    // on locked level 3 is refused, a tap on level 2 opens its pre-game dialog with its number and objectives, Play starts it.
    // Then every level is won (below).
    [Fact]
    public void LockedLevelRefusedAndPreGameDialogPlaysLevelTwo()
    {
        PlayerRun first = PlayerRun.Play("wait 24;screen", mServer.Url);
        Assert.Contains("Map01/IntroMarker", first.Screen);
        Assert.Equal(2, Regex.Matches(first.Screen, "sprite LevelMarker_Locked").Count);
        mServer.PutProfile(first.User, "{\"level_scores\":{\"1\":4194804}}");

        PlayerRun run = PlayerRun.Play("wait 24;touch 900 960;wait 3;touch 200 960;wait 4;screen;"
            + "click UICanvas/PreGameDialog/Main/Panel/Play;wait 12;touch 540 100;wait 3;screen", mServer.Url, first.SaveFolder);
        Assert.Contains("Level Locked", run.Log);
        Assert.Contains("\"LEVEL2\"  UICanvas/PreGameDialog/Main/Panel/Top/LevelTitle", run.Screen);
        Assert.Contains("\"15\"  UICanvas/PreGameDialog/Main/Panel/Objectives/", run.Screen);
        Assert.Contains("Game State Set from: Transition to: Level", run.Log);
        Assert.Contains("UICanvas/GameHUD/", run.Screen.Substring(run.Screen.LastIndexOf("=== screen")));

        // Every level of the Levels data won and every slice themed: the boot stands the player on the last level, the map's menu
        // names the chapters, the last level's pre-game opens. Paused, the server gets a Store file (version 2) where Color Purge
        // costs 7 instead of 9: after the resume's data refresh the booster store shows 7 and buying it charges 7. The chapter
        // button's card sums the chapter's stars as the menu does.
        string manifest = File.ReadAllText(Path.Combine(mServer.Root, "ManifestData.txt"));
        string levels = File.ReadAllText(Path.Combine(mServer.Root, "Data", "Levels", Regex.Match(manifest, "\"Levels\":\"([^\"]+)").Groups[1].Value));
        MatchCollection packLengths = Regex.Matches(File.ReadAllText(Path.Combine(mServer.Root, "Data", "Content",
            Regex.Match(manifest, "\"Content\":\"([^\"]+)").Groups[1].Value)), "\"PackLength\":(\\d+)");
        int last = Regex.Match(levels, "\"LevelSequence\":\\[([^\\]]*)\\]").Groups[1].Value.Split(',').Length;
        string scores = "", packs = "";
        for (int i = 1; i <= last; i++) scores += (i > 1 ? "," : "") + "\"" + i + "\":4194804";
        for (int p = 0, i = 0; i < last; p++)
        {
            int length = int.Parse(packLengths[Math.Min(p, packLengths.Count - 1)].Groups[1].Value);
            for (int slice = 0; slice < 6 && i < last; slice++, i += length) packs += p + slice > 0 ? ",\"" + p + ":" + slice + "\":" + (slice + 1) : "";
        }
        mServer.PutProfile(first.User, "{\"level_scores\":{" + scores + "},\"packs\":{" + packs.TrimStart(',') + "}}");
        string store = Path.Combine(mServer.Root, "Data", "Store");
        PlayerRun all = PlayerRun.Play("wait 24;click UICanvas/MenuPanelDialog/Content/MainTab;wait 3;click UICanvas/MenuPanelDialog/Content/OtherTabs/MapTab;"
            + "wait 3;screen;click UICanvas/MenuPanelDialog/Content/MainTab;wait 3;pause;wait 1;resume;wait 8;touch 540 960;wait 4;screen;touch 236 1247;wait 3;"
            + "screen;click UICanvas/PowerUpStoreDialog/Content/ButtonArea/PurchaseButtonModule;wait 4;click UICanvas/PurchaseReviewDialog/Contents/OkButton;wait 2;"
            + "click UICanvas/PreGameDialog/Main/Panel/Close;wait 3;click UICanvas/MapHUD/TopContent/TopCenter/ChapterButton;wait 4;screen",
            mServer.Url, first.SaveFolder, null, () =>
            {
                string data = File.ReadAllText(Path.Combine(store, "StoreData_1.1.1.txt")).Replace("\"Version\":1,", "\"Version\":2,");
                File.WriteAllText(Path.Combine(store, "StoreData_1.1.2.txt"), Regex.Replace(data, "(\"Color Purge\".*?\"Gem\",\"Quantity\":)9", "${1}7"));
                File.WriteAllText(Path.Combine(mServer.Root, "ManifestData.txt"), manifest.Replace("StoreData_1.1.1.txt", "StoreData_1.1.2.txt"));
            });
        string[] screens = all.Screen.Split("=== screen");
        Assert.DoesNotContain("NullReferenceException", all.Log);
        Assert.Contains("\"CHAPTER 1\"  Game/UIPortalPrefab/Name", screens[1]);
        Assert.DoesNotContain("#MISSING KEY", screens[1]);
        Assert.Contains("\"LEVEL" + last + "\"  UICanvas/PreGameDialog/Main/Panel/Top/LevelTitle", screens[2]);
        Assert.Contains("Refresh of Store done: version 2", all.Log);
        Assert.Contains("\"7\"  UICanvas/PowerUpStoreDialog/Content/ButtonArea/PurchaseButtonModule/RightText", screens[3]);
        Assert.Matches("\\[Inventory\\]: Gem -7 = \\d+", all.Log);
        Assert.Contains("\"10/30\"  UICanvas/ChapterNavigationDialog/Scroll/Content/ChapterThumb/Content/Stars", screens[4]);
    }
}
