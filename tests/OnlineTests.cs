using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Xunit;

// The account jobs through the GameSparks and Play Games stand-ins: device sign-in with the account
// restore and its save arbitration, the name setter, the leaderboard, and Connect to Google Play with the
// account switch. The server's store is written first where the server is to know an account already.
public class OnlineTests : GameTest
{
    const string Phone = "phone-1", OtherPhone = "phone-2";

    // The game server's store holding these accounts (as other devices or an earlier install left it).
    void ServerKnows(params object[] accounts)
    {
        Directory.CreateDirectory(Save);
        File.WriteAllText(Path.Combine(Save, "gamesparks_store.json"), JsonSerializer.Serialize(new { players = accounts }));
    }

    static string Flat(string json) { return System.Text.RegularExpressions.Regex.Replace(json, @"\s", ""); }

    // (Achievements given are ones that are never today's daily mission, which is not stored as an achievement.)
    static object Account(string id, string name, string device = null, string play = null, long coins = 0, long skipasses = 0,
        long updated = 0, long score = -1, Dictionary<string, string> stats = null, Dictionary<string, long> goods = null, params string[] achievements)
    {
        var a = new Dictionary<string, object>
        {
            ["id"] = id, ["displayName"] = name, ["deviceIds"] = device == null ? new string[0] : new[] { device }, ["playAccount"] = play,
            ["currencies"] = new[] { coins, skipasses, 0, 0, 0, updated }, ["virtualGoods"] = goods ?? new Dictionary<string, long>(),
            ["achievements"] = achievements, ["stats"] = stats ?? new Dictionary<string, string>()
        };
        if (score >= 0) a["scores"] = new Dictionary<string, object> { ["SR_Leaderboard_Main"] = new { value = score, when = "2024-01-01T00:00:00Z" } };
        return a;
    }

    [Fact]
    public void AFreshInstallGetsTheAccountOfItsDeviceBack()
    {
        ServerKnows(Account("ann", "Ann", Phone, coins: 1500, skipasses: 42, stats: new Dictionary<string, string> { ["highScore"] = "4321", ["playCount"] = "7" },
            goods: new Dictionary<string, long> { ["CHARACTER_ANUK"] = 1, ["BONUS_MAGNET"] = 1 }, achievements: "RampDropToGrind"));
        using (var game = new GameSession(Save, "--device", Phone))
        {
            game.Do("wait 2");
            string menu = game.Do("screen");
            Assert.Contains("TopBar: Coins \"1,500\" | Skipasses \"42\" | Username \"Ann\"", menu);
            Assert.Contains("Scores: Highscore \"4,321\"", menu);
            Assert.DoesNotContain("NameSetter:", menu);
            Assert.Equal("ann", game.Pref("prefs_UserId"));
            Assert.Equal(7, game.Pref("stats_PlayCount"));
            Assert.Equal(1, game.Pref("SIS_purchase_CHARACTER_ANUK"));
            Assert.Equal(1, game.Pref("SIS_purchase_BONUS_MAGNET"));
            Assert.Equal(1, game.Pref("Ach_RampDropToGrind"));
        }
    }

    // prefs_LastIAPTime (the last local change) against the server's currency 6 (its last update): the newer wins;
    // a server name "Player" (the default) opens the name setter.
    [Fact]
    public void TheNewerOfTheLocalAndTheServerStateWins()
    {
        long yesterday = DateTime.UtcNow.AddDays(-1).ToFileTimeUtc(), tomorrow = DateTime.UtcNow.AddDays(1).ToFileTimeUtc();
        ServerKnows(Account("ann", "Ann", Phone, coins: 500, updated: yesterday));
        using (var game = new GameSession(Save, "--device", Phone, "--development"))
        {
            // Offline, the debug panel's coins wait on the device for the server (its request is kept over the quit).
            game.Do("offline");
            game.Do("tap ShowMenu");
            game.Do("tap OpenSettings");
            game.Do("tap AddCoins");
            game.Do("quit");
        }
        using (var game = new GameSession(Save, "--device", Phone))
        {
            game.Do("wait 2");
            Assert.Contains("TopBar: Coins \"20.5 K\" | Skipasses \"0\" | Username \"Ann\"", game.Do("screen"));
            Assert.Contains("\"currencies\":[20500,", Flat(game.Store));
        }
        ServerKnows(Account("ann", "Player", Phone, coins: 500, updated: tomorrow));
        using (var game = new GameSession(Save, "--device", Phone))
        {
            game.Do("wait 2");
            string menu = game.Do("screen");
            Assert.Contains("TopBar: Coins \"500\" | Skipasses \"0\" | Username \"Player\"", menu);
            Assert.Contains("NameSetter: OnInputValueChanged <\"Player\">", menu);
        }
    }

    [Fact]
    public void TheLeaderboardMarksThePlayersRowsOrShowsTheTopOnly()
    {
        ServerKnows(Account("ann", "Ann", Phone, score: 500), Account("bob", "Bob", score: 900), Account("cid", "Cid", score: 300));
        const string top = "  Entry(Clone): rankText \"1.\" | usernameText \"Bob\" | highscoreText \"900\"\n";
        using (var game = new GameSession(Save, "--device", Phone))
        {
            game.Do("tap ShowMenu");
            game.Do("tap ShowLeaderboard");
            game.Do("wait 1");
            const string mine = "  Entry(Clone): rankText \"2.\" | usernameText \"Ann\" | highscoreText \"500\" | topItemBg \"highlighted\"\n";
            Assert.Contains(mine + top + mine + "  Entry(Clone): rankText \"3.\" | usernameText \"Cid\" | highscoreText \"300\"\n", game.Do("screen"));

            game.Do("tap HideLeaderboard");
            game.Do("offline");
            game.Do("tap ShowLeaderboard");
            string screen = game.Do("screen");
            Assert.Contains("InfoPanel: infoPanelText \"Oops! It appears there is no internet connection\"", screen);
            Assert.DoesNotContain("Entry(Clone)", screen);
        }
        // A player with no score yet: the top of the board, nothing marked.
        using (var game = new GameSession(Save, "--device", OtherPhone))
        {
            game.Do("tap ShowMenu");
            game.Do("tap ShowLeaderboard");
            game.Do("wait 1");
            string screen = game.Do("screen");
            Assert.Contains(top + "  Entry(Clone): rankText \"2.\" | usernameText \"Ann\" | highscoreText \"500\"\n  Entry(Clone): rankText \"3.\"", screen);
            Assert.DoesNotContain("highlighted", screen);
        }
    }

    [Fact]
    public void ConnectToGooglePlayLinksTheAccount()
    {
        using (var game = new GameSession(Save, "--device", Phone, "--play", "ann@play"))
        {
            game.Do("tap ShowMenu");
            game.Do("tap OpenSettings");
            game.Do("tap OnClickGameServiceSync");
            Assert.Contains("popupSync: description \"Do you want to link your player with google play?\"", game.Do("screen"));
            game.Do("tap OnClickAccept");
            game.Do("wait 1");
            string screen = game.Do("screen");
            Assert.Contains("InfoPanel: infoPanelText \"Your account was successfully linked with Google Play\"", screen);
            Assert.Contains("connectText \"CONNECTED TO GOOGLE PLAY\"", screen);
            Assert.Equal(1, game.Pref("prefs_gameServiceSync"));
            Assert.Contains("\"playAccount\":\"ann@play\"", Flat(game.Store));
        }
    }

    // Without a Play account the link's loader waits its 30 s, then says it went wrong. A message shown over it
    // is not replaced when that wait ends, and the wait of a loader closed earlier does not cut a new one short.
    [Fact]
    public void ConnectWithoutAPlayAccountTimesOutOnlyItsOwnLoader()
    {
        using (var game = new GameSession(Save, "--device", Phone))
        {
            foreach (string action in new[] { "tap ShowMenu", "tap OpenSettings", "tap OnClickGameServiceSync", "tap OnClickAccept" })
                game.Do(action);
            Assert.Contains("InfoPanel: loaderText \"Linking your account...\"", game.Do("screen"));
            foreach (string action in new[] { "offline", "tap ShareHighscore", "online", "wait 31" })
                game.Do(action);
            Assert.Contains("InfoPanel: infoPanelText \"Oops! ", game.Do("screen"));

            foreach (string action in new[] { "tap Ok", "tap OnClickGameServiceSync", "tap OnClickAccept", "offline", "tap ShareHighscore",
                "tap Ok", "online", "tap OnClickGameServiceSync", "tap OnClickAccept", "wait 29" })
                game.Do(action);
            Assert.Contains("InfoPanel: loaderText \"Linking your account...\"", game.Do("screen"));
            game.Do("wait 2");
            Assert.Contains("InfoPanel: infoPanelText \"Something went wrong. Please try again later.\"", game.Do("screen"));
        }
    }

    // The Play account is Alice's: the restore popup shows her; declining keeps this device's player, accepting
    // signs this device in as Alice (its own achievements and statistics cleared first) and restores her.
    [Fact]
    public void AnotherPlayersPlayAccountIsRestoredOnlyWhenAccepted()
    {
        ServerKnows(Account("alice", "Alice", play: "alice@play", coins: 1500, skipasses: 42,
            stats: new Dictionary<string, string> { ["highScore"] = "12345", ["totalSkiPassesCollected"] = "77", ["character_Anuk"] = "3" }, achievements: "RampDropToGrind"));
        // This device's own player first names itself Bob and plays a run (its progress is newer than Alice's).
        using (var game = new GameSession(Save, "--device", Phone, "--play", "alice@play", "--seed", "1"))
            foreach (string action in new[] { "type OnInputValueChanged Bob", "tap SetName", "tap ShowMenu", "tap OpenSettings", "tap OnTutorialChange",
                "tap GoBackSettings", "tap StartGame", "wait 29", "quit" })
                game.Do(action);
        using (var game = new GameSession(Save, "--device", Phone, "--play", "alice@play", "--seed", "1"))
        {
            string me = (string)game.Pref("prefs_UserId");
            Assert.Equal(1, game.Pref("stats_PlayCount"));
            Assert.Contains("Username \"Bob\"", game.Do("screen"));
            game.Do("tap ShowMenu");
            game.Do("tap OpenSettings");
            game.Do("tap OnClickGameServiceSync");
            game.Do("tap OnClickAccept");
            game.Do("wait 1");
            string popup = "popupRestore: description \"Do you want to restore player Alice? /  / This will cause the loss of your current game progress on this device.\"";
            string screen = game.Do("screen");
            Assert.Contains(popup, screen);
            Assert.Contains("Highscore: highscoreText \"12.3 K\"\n  Skipasses: skipassText \"77\"", screen);

            game.Do("tap OnClickDecline");
            screen = game.Do("screen");
            Assert.DoesNotContain("popupRestore", screen);
            Assert.Contains("[OnClickGameServiceSync \"CONNECT TO GOOGLE PLAY\"", screen);
            Assert.Equal(me, game.Pref("prefs_UserId"));
            Assert.Null(game.Pref("prefs_gameServiceSync"));

            game.Do("tap OnClickGameServiceSync");
            game.Do("tap OnClickAccept");
            game.Do("wait 1");
            Assert.Contains(popup, game.Do("screen"));
            game.Do("tap OnClickAccept");
            game.Do("wait 2");
            screen = game.Do("screen");
            Assert.Contains("TopBar: Coins \"1,500\" | Skipasses \"42\" | Username \"Alice\"", screen);
            Assert.Contains("Scores: Highscore \"12.3 K\"", screen);
            Assert.Contains("connectText \"CONNECTED TO GOOGLE PLAY\"", screen);
            Assert.Equal("alice", game.Pref("prefs_UserId"));
            Assert.Null(game.Pref("stats_PlayCount"));
            Assert.Equal(1, game.Pref("Ach_RampDropToGrind"));
            Assert.Contains("\"deviceIds\":[\"" + Phone + "\"],\"playAccount\":\"alice@play\"", Flat(game.Store));
            Assert.Contains("\"displayName\":\"Alice\"", Flat(game.Store));

            // Her favourite is her own; a run then counts once for Joey, not on top of Bob's run.
            game.Do("tap GoBackSettings");
            game.Do("tap ShowPlayerProfile");
            Assert.Contains("favoriteCharacter \"Anuk\"", game.Do("screen"));
            foreach (string action in new[] { "tap HidePlayerProfile", "tap ShowMenu", "tap StartGame", "wait 29" })
                game.Do(action);
            Assert.Equal(1, game.Pref("stats_Character_Joey"));
        }
    }
}
