using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class SaveSyncTests
{
    static int Locked(string screen)
    {
        return Regex.Matches(screen, "LevelMarker_Locked").Count;
    }

    /// <summary>A new player with 20 gems quits level 1 (pause/resume first: it logs in again behind the loading light), refills the
    /// lost life for 12 gems; levels 1-2 are then won on another device and this device's save is lost: after the dev-branch dialog
    /// the restart shows the 8 gems left and the won levels, from the server.</summary>
    [Fact]
    public void GemsSpentAndLevelsWonSurviveRestartWithLostSave()
    {
        // The server reads this when its process starts. It is cleared after the start so later
        // player and server processes don't inherit it.
        Environment.SetEnvironmentVariable("GAME_SERVER_START_GEMS", "20");
        using (ServerFixture server = new ServerFixture())
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_START_GEMS", null);
            PlayerRun first = PlayerRun.Play("wait 25;touch 540 960;wait 6;pause;resume;frames 3;screen;wait 4;"
                + "click UICanvas/PauseDialog/Content/QuitButton;wait 3;click UICanvas/QuitConfirmDialog/Content/QuitButton;wait 10;click LivesModule;wait 3;"
                + "click UICanvas/MoreLivesDialog/Content/ButtonArea/PurchaseButtonModule;wait 4;click UICanvas/PurchaseReviewDialog/Contents/OkButton;wait 3;screen", server.Url);
            // The pause/resume screen must show the login happening again.
            Assert.Contains("LOGGING IN", first.Screen);
            Assert.Matches("(?s)ENTER LOADING LIGHT.*Checking Data refresh.*EXIT LOADING LIGHT", first.Log);
            Assert.Contains("\"8\"  UICanvas/MapHUD/TopContent/TopRight/GemsModule/GemText", first.Screen);
            // Levels 1-2 are won on "another device", on the server's copy only.
            server.PutProfile(first.User, "{\"level_scores\":{\"1\":2000,\"2\":3100}}");

            // the device's save is replaced by a developer's, holding only a local branch of the Levels data (as SaveUtils.SetHasLocalBranch
            // keeps it): the boot stops on the branch dialog until one is chosen
            SaveLoadManager.SaveLoadFile save = new SaveLoadManager.SaveLoadFile();
            // A new file holding only this one field: anything else the restart shows has to come
            // from the server.
            save.GetSaveLoadRecord("DataBranches", true).GetSaveLoadField("has_Levels", true).Boolean = true;
            File.WriteAllBytes(Path.Combine(first.SaveFolder, "pd", "GameSave", "Save01.rbd"), SaveLoadManager.ConvertToBytes(save));
            PlayerRun again = PlayerRun.Play("wait 10;screen;click ChooseBranchDialog/Clear;wait 10;screen", server.Url, first.SaveFolder);
            // Splitting here also leaves the text before the first screen at index 0.
            string[] screens = again.Screen.Split("=== screen at");
            Assert.Contains("\"Levels Data:\"  UICanvas/ChooseBranchDialog/Message", screens[1]);
            Assert.DoesNotContain("MapHUD", screens[1]);
            Assert.Contains("\"8\"  UICanvas/MapHUD/TopContent/TopRight/GemsModule/GemText", screens[2]);
            // No level markers are locked once the server's progress is loaded.
            Assert.Equal(0, Locked(screens[2]));
        }
    }

    /// <summary>A save written by another process carries that process's string hashes; its records must still be found.</summary>
    [Fact]
    public void SaveFromAnotherRunIsRead()
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        // The layout as written: record count, then the name's hash, byte length and UTF-8 bytes.
        // The hash values are arbitrary, so the lookup must go by name.
        w.Write(1);
        w.Write(12345); w.Write(12); w.Write(Encoding.UTF8.GetBytes("DataVersions"));
        // Field count, then the field's hash, name length and name.
        w.Write(1);
        w.Write(678); w.Write(14); w.Write(Encoding.UTF8.GetBytes("Levels_Version"));
        // The value's length and bytes. Read back as 19, the integer is big-endian.
        w.Write(4); w.Write(new byte[] { 0, 0, 0, 19 });
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.ParseSaveLoadBytes(ms.ToArray());
        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("DataVersions", false);
        Assert.NotNull(record);
        Assert.Equal(19, record.GetSaveLoadField("Levels_Version", false).Integer);
    }
}
