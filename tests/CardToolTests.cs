using System.IO;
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
        File.WriteAllText(Path.Combine(pd, "GameData", "AmazonLoginData.txt"), "{\"Version\":1,\"AccessKey\":\"k\",\"SecretKey\":\"s\",\"DevBucket\":\"dev\",\"ProdBucket\":\"prod\"}");

        PlayerRun run = PlayerRun.Play("wait 1;type Menu/Quote 3;click Options/PushToProduction;screen;type Menu/Language Spanish;"
            + "click Options/Save;click Options/PushToProduction;wait 1;click Menu/Cards;click Selection/SelectionButton(Clone);wait 1;screen", null, folder, "CardGenerator");

        Assert.Contains("Card not pushed: save the card first", run.Screen);
        string card = Path.Combine(pd, "S3", "prod", "Quotes", "2018", "3");
        Assert.Contains("\"Spanish\":\"Benjamin Franklin\"", File.ReadAllText(Path.Combine(card, "Spanish.json")));
        Assert.True(File.Exists(Path.Combine(card, "cardImage.png")));
        Assert.Contains("Pushing 2 files of 3", run.Screen);
        Assert.Contains("\"Benjamin Franklin\"  CardGenerator/Overlay/CardElementWidget(Clone)/Text", run.Screen);
    }
}
