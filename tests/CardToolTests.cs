using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class CardToolTests
{
    // The card generator scene: a card for quote 3 refused before it is saved, then saved in Spanish, pushed and re-opened.
    [Fact]
    public void CardIsSavedPushedToProductionAndReopened()
    {
        string folder = PlayerRun.NewFolder();
        string pd = Path.Combine(folder, "pd");
        Directory.CreateDirectory(Path.Combine(pd, "GameData"));
        Directory.CreateDirectory(Path.Combine(pd, "S3", "dev"));
        Directory.CreateDirectory(Path.Combine(pd, "S3", "prod"));
        // The bucket names here must match the S3/dev and S3/prod folders made above, because the
        // run's uploads land in those folders and are read back below.
        File.WriteAllText(Path.Combine(pd, "GameData", "AmazonLoginData.txt"), "{\"Version\":1,\"AccessKey\":\"k\",\"SecretKey\":\"s\",\"DevBucket\":\"dev\",\"ProdBucket\":\"prod\"}");
        Directory.CreateDirectory(Path.Combine(pd, "CardGenerator", "Images", "Nature"));
        // An empty file is enough, since only its copy beside card 2 is checked.
        File.WriteAllText(Path.Combine(pd, "CardGenerator", "Images", "Nature", "leaf.png"), "");

        // The first push comes before any save and must be refused. Card 3 is then saved in
        // Spanish, pushed, and re-opened from the card list.
        PlayerRun run = PlayerRun.Play("wait 1;type Menu/Quote 3;click Options/PushToProduction;screen;type Menu/Language Spanish;"
            + "click Options/Save;click Options/PushToProduction;wait 1;click Menu/Cards;click Selection/SelectionButton(Clone);wait 1;screen;"
            + "type Menu/Quote 2;click Menu/AddImage;click Options/Save;type Menu/Quote 3;click Options/Save", null, folder, "CardGenerator");

        Assert.Contains("Card not pushed: save the card first", run.Screen);
        // A pushed card lands in the prod bucket under Quotes/2018 and then its quote number.
        string card = Path.Combine(pd, "S3", "prod", "Quotes", "2018", "3");
        Assert.Contains("\"Spanish\":\"Benjamin Franklin\"", File.ReadAllText(Path.Combine(card, "Spanish.json")));
        Assert.True(File.Exists(Path.Combine(card, "cardImage.png")));
        Assert.Contains("Pushing 2 files of 3", run.Screen);
        Assert.Contains("\"Benjamin Franklin\"  CardGenerator/Overlay/QuoteObject/Author", run.Screen);
        // Quote 2's card saved after card 3 was re-opened, then card 3 saved again: each holds its own quote and one background.
        string saved = File.ReadAllText(Path.Combine(pd, "CardGenerator", "Cards", "3", "Spanish.json"));
        // Splitting on background.png gives two parts only when the name occurs exactly once, so a
        // doubled background layer fails here.
        Assert.True(saved.Contains("\"Spanish\":\"Benjamin Franklin\"") && !saved.Contains("Virgil") && saved.Split("background.png").Length == 2, saved);
        Assert.Contains("\"Spanish\":\"Virgil\"", File.ReadAllText(Path.Combine(pd, "CardGenerator", "Cards", "2", "Spanish.json")));
        // Its image layer, a picture in a theme's folder of the images, is saved beside it.
        Assert.True(File.Exists(Path.Combine(pd, "CardGenerator", "Cards", "2", "leaf.png")));
    }

    // The uploader scene with its default Test and Staging on, the buckets holding the data host's files as README says: a
    // new Rate file lands with the DEV, TEST and STAGING manifests naming it, and a new login hears that the manifest changed.
    [Fact]
    public void UploadPushesThreeManifestsAndTellsTheServer()
    {
        using (ServerFixture server = new ServerFixture())
        {
            string pd = Path.Combine(PlayerRun.NewFolder(), "pd");
            // AppContext.BaseDirectory is the test build output, and these four parent steps climb
            // to the folder that holds stubs.
            string www = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs", "GameServer", "www");
            string dev = Path.Combine(pd, "S3", "dev");
            string prod = Path.Combine(pd, "S3", "prod");
            // Every server file goes into both buckets at the same relative path, so the uploader
            // finds the manifests it rewrites.
            foreach (string f in Directory.GetFiles(www, "*", SearchOption.AllDirectories))
            {
                foreach (string bucket in new string[] { dev, prod })
                {
                    // File.Copy throws if the target directory is missing, so the directory is
                    // made first.
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(bucket, Path.GetRelativePath(www, f))));
                    File.Copy(f, Path.Combine(bucket, Path.GetRelativePath(www, f)));
                }
            }
            Directory.CreateDirectory(Path.Combine(pd, "GameData"));
            File.WriteAllText(Path.Combine(pd, "GameData", "AmazonLoginData.txt"), "{\"Version\":1,\"AccessKey\":\"k\",\"SecretKey\":\"s\",\"DevBucket\":\"dev\",\"ProdBucket\":\"prod\"}");
            // The new Rate file is the 1.1.1 data with Version raised from 1 to 2.
            File.WriteAllText(Path.Combine(pd, "GameData", "RateData_1.1.2.txt"), File.ReadAllText(Path.Combine(www, "Data", "Rate", "RateData_1.1.1.txt")).Replace("\"Version\":1", "\"Version\":2"));
            // This is read before the upload so that the final compare shows the upload moved the
            // manifest time forward.
            int before = ManifestTime(server);

            // The parent of pd is passed, as the card test passes the folder that holds pd.
            PlayerRun.Play("wait 2;click Rate;type FileName RateData_1.1.2.txt;wait 1;click Upload;wait 1;click Confirm;wait 3", server.Url, Path.GetDirectoryName(pd), "GenericUploader");

            Assert.True(File.Exists(Path.Combine(dev, "Data", "Rate", "RateData_1.1.2.txt")) && File.Exists(Path.Combine(prod, "Data", "Rate", "RateData_1.1.2.txt")));
            Assert.Contains("RateData_1.1.2.txt", File.ReadAllText(Path.Combine(dev, "DEV_ManifestData.txt")));
            Assert.Contains("RateData_1.1.2.txt", File.ReadAllText(Path.Combine(dev, "TEST_ManifestData.txt")));
            // The STAGING manifest is checked in the prod bucket, while DEV and TEST are checked
            // in the dev bucket.
            Assert.Contains("RateData_1.1.2.txt", File.ReadAllText(Path.Combine(prod, "STAGING_ManifestData.txt")));
            Assert.True(ManifestTime(server) > before);
        }
    }

    // The manifest time in a new login's gamefiles.
    static int ManifestTime(ServerFixture server)
    {
        using (HttpClient http = new HttpClient())
        {
            // Each call registers a fresh login. If the reply has no manifest field, the group is
            // empty and int.Parse throws.
            string login = http.PostAsync(server.Url + "api/v1/login/", new StringContent("registering=true", Encoding.UTF8,
                "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
            return int.Parse(Regex.Match(login, "\"manifest\":(\\d+)").Groups[1].Value);
        }
    }
}
