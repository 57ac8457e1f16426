using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class SaveSyncTests
{
    static int Locked(string screen)
    {
        return Regex.Matches(screen, "LevelMarker_Locked").Count;
    }

    /// <summary>Levels won on another device of the account reach this device's save through the server, stay there offline,
    /// and come back from the server after the device's save is lost; pause/resume logs in again behind the loading light.</summary>
    [Fact]
    public void ProgressSurvivesRestartOfflineAndLostSave()
    {
        using (ServerFixture server = new ServerFixture())
        {
            PlayerRun first = PlayerRun.Play("wait 12;screen", server.Url);
            Assert.True(Locked(first.Screen) > 0);
            string user = Regex.Match(first.Log, "\"username\":\"(\\w+)\"").Groups[1].Value;
            using (HttpClient http = new HttpClient())
            {
                string login = http.PostAsync(server.Url + "api/v1/login/", new StringContent("username=" + user + "&registering=false", Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
                HttpRequestMessage put = new HttpRequestMessage(HttpMethod.Put, server.Url + "api/v1/profile/");
                put.Headers.Add("Cookie", "sessionid=" + Regex.Match(login, "\"sessionid\":\"(\\w+)\"").Groups[1].Value);
                put.Content = new StringContent("{\"level_scores\":{\"1\":2000,\"2\":3100}}");
                Assert.True(http.SendAsync(put).Result.IsSuccessStatusCode);
            }

            File.Delete(Path.Combine(first.SaveFolder, "pd", "GameSave", "Save01.rbd"));
            PlayerRun synced = PlayerRun.Play("wait 12;screen;pause;wait 1;resume;frames 3;screen;wait 3", server.Url, first.SaveFolder);
            Assert.Equal(0, Locked(synced.Screen));
            Assert.Contains("LOGGING IN", synced.Screen);
            Assert.Matches("(?s)ENTER LOADING LIGHT.*Checking Data refresh.*EXIT LOADING LIGHT", synced.Log);

            PlayerRun offline = PlayerRun.Play("wait 12;screen", null, first.SaveFolder);
            Assert.Contains("Log In to RED Server Failed", offline.Log);
            Assert.Equal(0, Locked(offline.Screen));
        }
    }

    /// <summary>A save written by another process carries that process's string hashes; its records must still be found.</summary>
    [Fact]
    public void SaveFromAnotherRunIsRead()
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write(1);
        w.Write(12345); w.Write(12); w.Write(Encoding.UTF8.GetBytes("DataVersions"));
        w.Write(1);
        w.Write(678); w.Write(14); w.Write(Encoding.UTF8.GetBytes("Levels_Version"));
        w.Write(4); w.Write(new byte[] { 0, 0, 0, 19 });
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.ParseSaveLoadBytes(ms.ToArray());
        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("DataVersions", false);
        Assert.NotNull(record);
        Assert.Equal(19, record.GetSaveLoadField("Levels_Version", false).Integer);
    }
}
