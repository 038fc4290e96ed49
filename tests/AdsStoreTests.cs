using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

// Rewarded ads and the real-money store: revive by video on the revive screens, free ski passes
// by video in the shop with its 4-hour cooldown, ski-pass packs and the double-ski-pass item bought with real
// money (the store answers unpaid unless the test itself makes it pay), and restore.
public class AdsStoreTests : GameTest
{
    const string Device = "ads";

    // A save from an earlier session on this phone (consent given, tutorial done, kept over the server's
    // copy as the newer one) with the given PlayerPrefs; then the game starts on it, with a 1 s video ad.
    GameSession Start(params (string key, object value)[] prefs)
    {
        var values = new JsonObject
        {
            ["prefs_acceptedPrivacyPolicy"] = Int(1),
            ["prefs_TutorialDone"] = Int(1),
            ["prefs_LastIAPTime"] = Long(DateTime.Now.ToFileTimeUtc()),
        };
        foreach (var p in prefs) values[p.key] = p.value is long l ? Long(l) : Int((int)p.value);
        Directory.CreateDirectory(Path.Combine(Save, Device));
        File.WriteAllText(Path.Combine(Save, Device, "PlayerPrefs.json"), values.ToJsonString());
        var game = new GameSession(Save, "--device", Device, "--seed", "13");
        game.SetStatic("GoogleMobileAds.Api.RewardBasedVideoAd", "VideoSeconds", 1f);
        return game;
    }

    static JsonObject Int(int v) { return new JsonObject { ["type"] = "int", ["value"] = v }; }
    static JsonObject Long(long v) { return new JsonObject { ["type"] = "string", ["value"] = v.ToString(CultureInfo.InvariantCulture) }; }

    // Lets the game run in half seconds until the screen shows the pattern; returns that screen.
    static string Until(GameSession game, string pattern, float seconds = 40f)
    {
        for (float t = 0f; t <= seconds; t += 0.5f)
        {
            string screen = game.Do("screen");
            if (Regex.IsMatch(screen, pattern)) return screen;
            game.Do("wait 0.5");
        }
        throw new Xunit.Sdk.XunitException("the screen never showed " + pattern + ":\n" + game.Do("screen") + game.Log);
    }

    // One action, which must reach the game.
    static string Do(GameSession game, string action)
    {
        string printed = game.Do(action);
        Assert.DoesNotContain("error:", printed);
        return printed;
    }

    static float Bar(string screen)
    {
        return float.Parse(Regex.Match(screen, @"progressBarSlider ([\d.]+)/5").Groups[1].Value, CultureInfo.InvariantCulture);
    }

    // This player's currency (1 coins, 2 ski passes) and goods on the game server.
    static long ServerCurrency(GameSession game, int index)
    {
        return (long)JsonNode.Parse(game.Store)["players"][0]["currencies"][index - 1];
    }

    static JsonObject ServerGoods(GameSession game)
    {
        return JsonNode.Parse(game.Store)["players"][0]["virtualGoods"].AsObject();
    }

    static string Shop(GameSession game)
    {
        Do(game, "tap Shop");
        Do(game, "wait 0.5");
        Do(game, "tap Selected:ITEMS");
        return Do(game, "screen");
    }

    [Fact]
    public void ReviveScreenVideoRewardsAndContinueRevivesForFree()
    {
        using (var game = Start(("SIS_funds_skipass", 10)))
        {
            Do(game, "tap StartGame");
            string revive = Until(game, "== Revive ==");
            Assert.Contains("[ShowRewardedVideo]", revive);

            Do(game, "tap ShowRewardedVideo");
            Assert.Equal("== Ad ==\n  a rewarded video is playing\n", Do(game, "screen").Replace("\r", ""));
            float paused = Bar(revive);
            Do(game, "wait 1");
            revive = Do(game, "screen");
            Assert.Contains("[ContinueWithGame]", revive);
            Assert.DoesNotContain("[ShowRewardedVideo]", revive);
            Assert.DoesNotContain("[Revive]", revive);
            Assert.Equal(paused, Bar(revive));
            Assert.Equal(1, game.Pref("prefs_WatchedRewardedVideoThisRun"));
            Assert.Equal(1, game.Pref("stats_TotalRewardAdWatched"));

            Do(game, "tap ContinueWithGame");
            Assert.Contains("== InGame ==", Do(game, "screen"));
            Assert.DoesNotContain("== Revive ==", Do(game, "screen"));
            Assert.Equal(10, game.Pref("SIS_funds_skipass"));
        }
    }

    // On the buy-ski-passes screen: closing the video early restarts the bar and rewards nothing; once a
    // video was watched, the run's later revive screens offer none, and the next run offers one again.
    [Fact]
    public void VideoClosedEarlyRestartsTheBarAndOnlyOneVideoIsOfferedPerRun()
    {
        using (var game = Start())
        {
            Do(game, "tap StartGame");
            Until(game, "== BuySkipasses ==");
            Do(game, "wait 2");
            float before = Bar(Do(game, "screen"));
            Do(game, "tap ShowRewardedVideo");
            Do(game, "wait 0.5");
            Assert.StartsWith("== Ad ==", Do(game, "screen"));
            Do(game, "back");
            string offer = Do(game, "screen");
            Assert.True(Bar(offer) > before + 1f, offer);
            Assert.Contains("[ShowRewardedVideo]", offer);
            Assert.DoesNotContain("[ContinueWithGame]", offer);
            Assert.Null(game.Pref("stats_TotalRewardAdWatched"));

            Do(game, "tap ShowRewardedVideo");
            Do(game, "wait 1");
            Do(game, "tap ContinueWithGame");
            offer = Until(game, "== (BuySkipasses|Revive) ==");
            Assert.DoesNotContain("[ShowRewardedVideo]", offer);

            Do(game, "tap Close");
            if (Do(game, "screen").Contains("[OnClickContinue]")) Do(game, "tap OnClickContinue");
            Do(game, "tap ReplayFromGameOver");
            Assert.Equal(0, game.Pref("prefs_WatchedRewardedVideoThisRun"));
            Assert.Contains("[ShowRewardedVideo]", Until(game, "== BuySkipasses =="));
        }
    }

    // An ad watched more than 4 h ago: the video plays, pays 10 ski passes (kept here and on the server) and
    // the countdown starts again.
    [Fact]
    public void ShopVideoGivesFreeSkipassesAndStartsTheCountdown()
    {
        using (var game = Start(("prefs_LastTimeRewardedAdWatched", DateTime.Now.AddHours(-5).ToFileTimeUtc())))
        {
            Assert.Contains("countdownText \"Free\"", Shop(game));
            Do(game, "tap PlayVideo");
            Assert.StartsWith("== Ad ==", Do(game, "screen"));
            Do(game, "wait 3");
            string shop = Do(game, "screen");
            Assert.Contains("infoPanelText \"You have received 10 skipasses!\"", shop);
            Assert.Contains("countdownText \"4h 0m\"", shop);
            Assert.Contains("Skipasses \"10\"", shop);
            Assert.Equal(10, game.Pref("SIS_funds_skipass"));
            Assert.Equal(1, game.Pref("stats_TotalRewardAdWatched"));
            Assert.Equal(10, ServerCurrency(game, 2));
        }
    }

    // The cooldown: exactly 4 h since the last ad plays the next; just under 4 h shows the last minute and
    // refuses; the first start seeds the last ad 14340 s back.
    [Fact]
    public void ShopVideoIsRefusedUntilFourHoursHavePassed()
    {
        using (var game = Start(("prefs_LastTimeRewardedAdWatched", DateTime.Now.AddSeconds(-(4 * 3600 - 30)).ToFileTimeUtc())))
        {
            Assert.Contains("countdownText \"0h 1m\"", Shop(game));
            Do(game, "tap PlayVideo");
            string shop = Do(game, "screen");
            Assert.DoesNotContain("== Ad ==", shop);
            Assert.Contains("infoPanelText \"You can watch the next video once the countdown is finished.\"", shop);
        }
        using (var game = Start(("prefs_LastTimeRewardedAdWatched", DateTime.Now.AddHours(-4).ToFileTimeUtc())))
        {
            Shop(game);
            Do(game, "tap PlayVideo");
            Assert.StartsWith("== Ad ==", Do(game, "screen"));
        }
        using (var game = Start())
        {
            Assert.Contains("countdownText \"0h 1m\"", Shop(game));
            long seeded = long.Parse((string)game.Pref("prefs_LastTimeRewardedAdWatched"), CultureInfo.InvariantCulture);
            Assert.InRange((DateTime.Now - DateTime.FromFileTimeUtc(seeded).ToLocalTime()).TotalSeconds, 14340, 14400);
        }
    }

    // Unpaid, the store's failure shows and nothing is added; paid (the test's own call), a pack adds its ski
    // passes once here and once on the server, and the double-ski-pass item is owned here and there.
    [Fact]
    public void ShopPacksAddSkipassesOnlyWhenTheStorePays()
    {
        using (var game = Start(("Ach_IReallyLikeThisGame", 1)))
        {
            Shop(game);
            Assert.Contains("Shop: Purchase failed: the payment of $9.99 was not completed.", Do(game, "tap Purchase:iap_skipass_large"));
            Assert.Contains("ShopMessage: messageText \"Purchase failed: the payment of $9.99 was not completed.\" | [CloseMessage]", Do(game, "screen"));
            Do(game, "tap CloseMessage");
            Assert.Null(game.Pref("SIS_funds_skipass"));
            Assert.Equal(0, ServerCurrency(game, 2));

            game.SetStatic("SIS.Billing", "PayForTests", true);
            Assert.Contains("Shop: 2500 skipasses were added to your balance!", Do(game, "tap Purchase:iap_skipass_large"));
            Do(game, "tap CloseMessage");
            Assert.Equal("Shop: Skipass appearance chance doubled!\n", Do(game, "tap Purchase:iap_skipass_double").Replace("\r", ""));
            Do(game, "wait 2");
            Assert.Contains("Skipasses \"2,500\"", Do(game, "screen"));
            Assert.Equal(2500, game.Pref("SIS_funds_skipass"));
            Assert.Equal(1, game.Pref("SIS_purchase_iap_skipass_double"));
            Assert.Equal(2500, ServerCurrency(game, 2));
            Assert.Equal(1, (int)ServerGoods(game)["iap_skipass_double"]);
        }
    }

    // The buy-ski-passes revive screen: unpaid, the failure shows and the bar stays held; paid, the small
    // pack's 150 ski passes arrive and the screen offers to revive with them.
    [Fact]
    public void ReviveScreenPurchaseOffersTheBoughtSkipasses()
    {
        using (var game = Start(("Ach_IReallyLikeThisGame", 1)))
        {
            Do(game, "tap StartGame");
            Assert.Contains("skipassAmountText \"Buy 150\"", Until(game, "== BuySkipasses =="));
            Assert.Contains("Shop: Purchase failed: the payment of $0.99 was not completed.", Do(game, "tap PurchaseRevive"));
            string offer = Do(game, "screen");
            Assert.Contains("messageText \"Purchase failed: the payment of $0.99 was not completed.\"", offer);
            Do(game, "wait 1");
            Assert.Equal(Bar(offer), Bar(Do(game, "screen")));
            Assert.DoesNotContain("[Revive]", offer);
            Do(game, "tap CloseMessage");

            game.SetStatic("SIS.Billing", "PayForTests", true);
            Assert.Contains("Shop: 150 skipasses were added to your balance!", Do(game, "tap PurchaseRevive"));
            offer = Do(game, "screen");
            Assert.Contains("[Revive]", offer);
            Assert.DoesNotContain("[PurchaseRevive]", offer);
            Assert.DoesNotContain("[ShowRewardedVideo]", offer);
            Assert.Matches("totalTicketsText \"15\\d\"", offer);
            Assert.Equal(150, game.Pref("SIS_funds_skipass"));
            Assert.Equal(150, ServerCurrency(game, 2));

            Do(game, "tap CloseMessage");
            Do(game, "tap Revive");
            Until(game, "== InGame ==", 2f);
        }
    }

    [Fact]
    public void RestoreFindsNothingAndSaysSo()
    {
        using (var game = Start())
        {
            Shop(game);
            Assert.Contains("Shop: Restored transactions!", Do(game, "tap RestoreTransactions"));
            Assert.Contains("ShopMessage: messageText \"Restored transactions!\"", Do(game, "screen"));
            Assert.Null(game.Pref("SIS_purchase_iap_skipass_double"));
        }
    }
}
