using System;
using Xunit;

public class ShopTests
{
    // A new player with 20 gems leaves level 1 (paused, quit: a life spent), finds the gem packs in the shop at their Store data prices (the
    // unpaid store declines them; a touch on the other pack while the error shows stays on the error's panel) and refills the lives for 12
    // gems: the pill and the server both show the 8 left (the server's answer is not spent twice).
    [Fact]
    public void GivingUpSpendsALifeAndTheRefillCostsItsGemsOnce()
    {
        // The server reads this when it starts; clearing it afterwards keeps the player and later
        // servers from inheriting it.
        Environment.SetEnvironmentVariable("GAME_SERVER_START_GEMS", "20");
        using (ServerFixture server = new ServerFixture())
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_START_GEMS", null);
            PlayerRun run = PlayerRun.Play("wait 25;touch 540 960;wait 6;pause;resume;wait 4;"
                + "click UICanvas/PauseDialog/Content/QuitButton;wait 3;click UICanvas/QuitConfirmDialog/Content/QuitButton;wait 10;screen;"
                + "click GemsModule;wait 4;screen;click SHOP_Gems/ButtonArea/PurchaseButtonModule;wait 3;screen;touch 540 217;wait 2;"
                + "click UICanvas/PurchaseErrorDialog/Contents/OkButton;wait 3;click LivesModule;wait 3;"
                + "click UICanvas/MoreLivesDialog/Content/ButtonArea/PurchaseButtonModule;wait 4;screen;"
                + "click UICanvas/PurchaseReviewDialog/Contents/OkButton;wait 3;screen", server.Url);
            // screens[1] is the map after quitting, which shows a life spent out of five.
            string[] screens = run.Screen.Split("=== screen");
            Assert.Contains("\"4\"  UICanvas/MapHUD/TopContent/TopLeft/LivesModule/NormalIcon/LivesText", screens[1]);
            Assert.Contains("\"Pouch of 50 gems\"", screens[2]);
            Assert.Matches("\"\\$1\\.99\"  .*\n.*\"Chest of 150 gems\"[^$]*\"\\$4\\.99\"", screens[2]);
            Assert.Contains("\"The purchase was declined.\"", screens[3]);
            // The touch on the other pack while the error is up must not start a second purchase.
            Assert.DoesNotContain("GemPackLarge - Cost", run.Log);
            Assert.Contains("\"REFILL LIVES\"  UICanvas/PurchaseReviewDialog", screens[4]);
            // 20 starting gems less the 12 for the refill leaves 8.
            Assert.Contains("\"8\"  UICanvas/MapHUD/TopContent/TopRight/GemsModule/GemText", screens[5]);
            Assert.Contains("\"5\"  UICanvas/MapHUD/TopContent/TopLeft/LivesModule/NormalIcon/LivesText", screens[5]);
            // The server reports the same 8, so the gems were taken once.
            Assert.Contains("StatusCode: 200 Details: {\"item_id\":12,\"gems\":8}", run.Log);
        }
    }
}
