using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

public class SettingsTests
{
    /// <summary>A new user in level 1 gets a push with an unknown booster (just closes), then one with two bombs (Apply adds
    /// them); pauses the app (notifications scheduled, then cancelled), mutes the music, quits to the map and opens settings.
    /// With level 1 won on the account the game restarts online: the mute is kept; the server then stops: the test fails.</summary>
    [Fact]
    public void PushPauseMuteSettingsAccountAndConnection()
    {
        // Not in a using block: the server is stopped partway through the test, and "stopped"
        // keeps the finally block from disposing it a second time.
        ServerFixture server = new ServerFixture();
        bool stopped = false;
        try
        {
            PlayerRun run = PlayerRun.Play("wait 30;touch 540 960;wait 5;push booster=Bombs&quantity=2;click GenericPushNotificationDialog/Panel/OKButton;"
                + "push {\"title\":\"A gift\",\"body\":\"Two bombs\",\"booster\":\"PGBomb\",\"quantity\":\"2\"};screen;click GenericPushNotificationDialog/Panel/OKButton;"
                + "pause;wait 1;resume;wait 2;screen;click PauseDialog/Content/MusicButton;click QuitButton;wait 2;"
                + "click QuitConfirmDialog/Content/QuitButton;wait 10;click SettingsTab;wait 5;screen", server.Url);
            Assert.Contains("\"Apply\"  UICanvas/GenericPushNotificationDialog/Panel/OKButton/Text", run.Screen);
            Assert.Contains("[Inventory]: PGBomb +2 = 2", run.Log);
            Assert.Contains("\"PAUSED\"", run.Screen);
            Assert.Contains("[LocalNotification] scheduled #8", run.Log);
            Assert.Contains("[LocalNotification] cancelled #8 (BoldMoves", run.Log);
            Assert.Contains("MP_SettingsModule/MusicButton/Off/Text", run.Screen);
            Assert.Matches("\"CLIENT ID: [0-9a-f]{20}\"", run.Screen);
            Assert.DoesNotContain("NO NETWORK", run.Screen);

            server.PutProfile(run.User, "{\"level_scores\":{\"1\":4194804}}");
            // restart online; once the map is up (login and sync done) the server stops, before settings is opened
            string log = Path.Combine(run.SaveFolder, "game.log");
            // Deleting the earlier log means MapUp can only see "to: Map" from this run.
            File.Delete(log);
            // Running the player on a pool thread lets this thread watch its log and stop the
            // server at the right moment.
            Task<PlayerRun> again = Task.Run(() => PlayerRun.Play("wait 28;click SettingsTab;wait 4;screen", server.Url, run.SaveFolder));
            // The loop also ends if the run finishes without ever reaching the map; otherwise it
            // would never exit.
            while (!again.IsCompleted && !MapUp(log))
            {
                Thread.Sleep(200);
            }
            server.Dispose();
            stopped = true;
            // Result waits for the second run to end.
            Assert.Contains("\"level_scores\":{\"1\":4194804}", again.Result.Log);
            Assert.Contains("\"MUSIC OFF\"  UICanvas/MenuPanelDialog/Content/ModulePanel/MP_SettingsModule/MusicButton/Off/Text", again.Result.Screen);
            Assert.Contains("\"NO NETWORK\"", again.Result.Screen);
            Assert.Contains("\"CANNOT CONNECT\"", again.Result.Screen);
        }
        finally
        {
            if (!stopped) server.Dispose();
        }
    }

    static bool MapUp(string log)
    {
        if (!File.Exists(log)) return false;
        // FileShare.ReadWrite lets this open the log while the player still has it open for
        // writing.
        using (StreamReader r = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        {
            return r.ReadToEnd().Contains("to: Map");
        }
    }
}
