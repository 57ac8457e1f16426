using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class LevelEditorTests
{
    static int Rocks(string screen)
    {
        return Regex.Matches(screen, "sprite grassRock3Health_\\d  Game/Obstacles/RockTile/Object").Count;
    }

    // From level 1's HUD (five fingers, editor button): a rock kept on level 1, then a new level with a rock, a consumer placed twice
    // (its options: one more flower), a 60 s time limit first, named with drop letters on in Settings, then moves dragged past their
    // limit, a 3-star goal, a red objective and a green one with no amount; test-played (with moves, not time), saved to the device and
    // the dev bucket.
    // After a restart: level 1 still has its rock, a second rock is discarded, and the new level opens again with its rock,
    // consumer, name, moves, drop letters and 3-star goal.
    [Fact]
    public void NewLevelIsMadeTestPlayedSavedAndReopened()
    {
        string folder = PlayerRun.NewFolder();
        string pd = Path.Combine(folder, "pd");
        Directory.CreateDirectory(Path.Combine(pd, "GameData"));
        Directory.CreateDirectory(Path.Combine(pd, "S3", "dev"));
        File.WriteAllText(Path.Combine(pd, "GameData", "AmazonLoginData.txt"), "{\"Version\":1,\"AccessKey\":\"k\",\"SecretKey\":\"s\",\"DevBucket\":\"dev\",\"ProdBucket\":\"prod\"}");
        string editor = "touch 540 1850 5;wait 1;click TopPanel/EditorButton;wait 3;";

        PlayerRun run = PlayerRun.Play("wait 20;touch 540 960;wait 12;click TutorialSkipDialog/Content;wait 2;" + editor
            + "touch 767 337;touch 539 1098;wait 1;click Bar/Save;wait 4;click ChapterEditorDialog/NewLevel;wait 4;touch 767 337;touch 540 1098;"
            + "touch 131 257;touch 848 1098;wait 1;touch 848 1098;wait 1;click ConsumerOptionsDialog/Increase;click ConsumerOptionsDialog/Confirm;"
            + "click Bar/Objectives;wait 2;drag 405 403 607 403;click Bar/Settings;wait 2;type LevelSettingsDialog/LevelName Meadow Run;click LevelSettingsDialog/DropLetters;"
            + "wait 1;click Bar/Objectives;wait 2;drag 135 403 432 403;drag 135 403 675 403;drag 135 538 400 538;wait 1;click Objective1;click List/CollectRed;"
            + "drag 641 280 938 280;click Objective2;click List/CollectGreen;wait 1;screen;click Bar/Play;wait 12;screen;" + editor
            + "click Bar/Save;wait 4;screen", null, folder);

        Assert.Contains("\"50\"  UICanvas/LevelObjectivesDialog/MovesLimit\n", run.Screen);
        Assert.Contains("Warning!!! - There is no amount set for objective #2!", run.Log);
        Assert.Matches("\\(540,1028\\) sprite grassRock3Health_\\d  Game/Obstacles/RockTile/Object", run.Screen);
        Assert.Contains("\"20/20\"  SolveButton/ObjectivesArea/ObjectivesHUDModule/Content/Count", run.Screen);
        Assert.Contains("\"50\"  UICanvas/GameInfoHUD/TopPanel/MovesContainer/MovesRemaining", run.Screen);
        string thumb = Regex.Match(run.Screen, "\"\\d+ / Meadow Run\"  UICanvas/ChapterEditorDialog/Content/(AreaU/Levels/Thumb\\d+)/Label").Groups[1].Value;
        Assert.NotEqual("", thumb);
        Assert.True(File.Exists(Path.Combine(pd, "S3", "dev", "Data", "Levels", "1", "LevelsData_1.1.2.bytes")));

        PlayerRun again = PlayerRun.Play("wait 20;touch 540 960;wait 10;screen;" + editor + "touch 767 337;touch 232 1098;wait 1;screen;"
            + "click Bar/Discard;wait 1;click GenericChoiceDialog/Panel/OK;wait 4;touch 540 960;wait 10;screen;" + editor
            + "click Bar/Save;wait 4;click ChapterEditorDialog/Content/" + thumb + ";wait 5;screen;" + editor
            + "click Bar/Settings;wait 2;screen;click Bar/Objectives;wait 2;screen", null, folder);
        string[] screens = again.Screen.Split("=== screen at");
        Assert.Equal(7, screens.Length);
        Assert.Contains("\"Level 1\"", screens[1]);
        Assert.Equal(1, Rocks(screens[1]));
        Assert.Equal(2, Rocks(screens[2]));
        Assert.Equal(1, Rocks(screens[3]));
        Assert.Contains("\"Meadow Run\"  UICanvas/GameInfoHUD/TopPanel/LevelName", screens[4]);
        Assert.Equal(1, Rocks(screens[4]));
        Assert.Contains("\"50\"  UICanvas/GameInfoHUD/TopPanel/MovesContainer/MovesRemaining", screens[4]);
        Assert.Contains("\"2\"  Game/Obstacles/ConsumerObstacle/Counter/Count", screens[4]);
        Assert.Contains("\"Meadow Run\"  UICanvas/LevelSettingsDialog/LevelName/Text", screens[5]);
        Assert.Contains("\"ON\"  UICanvas/LevelSettingsDialog/DropLetters/UseDropLetters", screens[5]);
        Assert.Contains("\"1000\"  UICanvas/LevelObjectivesDialog/Star3Goal\n", screens[6]);
    }
}
