/*
 * Drives the game's main menu through a GameSession, checking its text screen dump, its saved
 * prefs and the server store it writes. Most tests first write the phone's saved state with
 * Menu.SavePrefs, then open a session and send it tap, type, wait and offline commands. Menu.Line
 * cuts one panel's line out of a screen dump, so each assertion sees only that panel. Where the
 * screen text does not show a value, game.Type and Menu.Get reach into the game's own objects by
 * reflection. Each test writes its prefs before opening the session that should read them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

// The main menu's jobs: consent, the daily mission and its badge, the side menu with profile,
// achievements and missions, the read-outs, the name setter, share and more apps.
public class MenuTests : GameTest
{
    /// <summary>
    /// Continue follows the box's current state, so unticking it hides Continue again; after a tap
    /// on the ads box, the saved ads choice is 0.
    /// </summary>
    [Fact]
    public void ConsentEnablesContinueOnlyWithThePolicyTickedAndKeepsTheChoice()
    {
        using (var game = new GameSession(Save))
        {
            // Line returns "" when the panel is absent, so this Contains check also proves the
            // consent panel is shown before the DoesNotContain checks rely on it.
            string consent = Menu.Line(game.Do("screen"), "Consent");
            Assert.Contains("[ ] CheckboxPrivacyPolicy", consent);
            Assert.DoesNotContain("ContinueConsent", consent);
            // Replace drops any "\r", so the comparison does not depend on the platform's line
            // endings.
            Assert.Equal("OpenURL: https://aldevik.example/games-privacy-policy/\n", game.Do("tap PrivacyPolicyButton").Replace("\r", ""));
            Assert.Equal("OpenURL: https://aldevik.example/games-terms-of-service/\n", game.Do("tap TermsOfServiceButton").Replace("\r", ""));

            game.Do("tap CheckboxPrivacyPolicy");
            Assert.Contains("[ContinueConsent]", Menu.Line(game.Do("screen"), "Consent"));
            game.Do("tap CheckboxPrivacyPolicy");
            Assert.DoesNotContain("ContinueConsent", Menu.Line(game.Do("screen"), "Consent"));

            game.Do("tap CheckboxPrivacyPolicy");
            game.Do("tap CheckboxInterestBasedAds");
            game.Do("tap ContinueConsent");
            Assert.DoesNotContain("Consent:", game.Do("screen"));
            Assert.Equal(1, game.Pref("prefs_acceptedPrivacyPolicy"));
            Assert.Equal(0, game.Pref("prefs_interestBasedAds"));
        }
    }

    // Yesterday's mission was done: the new day's is drawn, with its badge, open and counting down to midnight.
    [Fact]
    public void DailyMissionIsDrawnOnANewDayWithItsBadgeAndTimeToMidnight()
    {
        // The day is derived from DateTime.Now rather than by subtracting one from today's number,
        // so on the 1st of a month the stored day and month belong to the previous month.
        DateTime yesterday = DateTime.Now.AddDays(-1);
        Menu.SavePrefs(Save, ("prefs_LastDayPlayed", yesterday.Day), ("prefs_LastMonthPlayed", yesterday.Month),
            ("prefs_IsTodaysMissionComplete", 1));
        using (var game = new GameSession(Save))
        {
            string menu = game.Do("screen");
            // The "1" badge on both ShowMenu and ShowDailyMission marks a mission that is still
            // open.
            Assert.Contains("[ShowMenu \"1\"]", menu);
            game.Do("tap ShowMenu");
            Assert.Contains("[ShowDailyMission \"1\"]", Menu.Line(game.Do("screen"), "SideMenu"));

            game.Do("tap ShowDailyMission");
            string popup = Menu.Line(game.Do("screen"), "DailyMission");
            // The stored mission is an int; its AchievementTitle name is the key matched against
            // enum_title in the achievements file.
            string title = Enum.GetName(game.Type("InfiniteRunner.Game.AchievementTitle"), game.Pref("prefs_TodaysMission"));
            JsonNode mission = Menu.Achievements().First(a => (string)a["enum_title"] == title);
            Assert.True((bool)mission["is_daily"]);
            // The popup drops every period from the description and offers twice the file's
            // reward, so a reward of 10 reads "win 20 ski passes!".
            Assert.Contains("dailyMissionDescriptionText \"" + ((string)mission["description"]).Replace(".", "")
                + " /  and win " + 2 * (int)mission["reward"] + " ski passes!\"", popup);
            Match left = Regex.Match(popup, "dailyMissionTimeLeftText \"(\\d\\d)h (\\d\\d)m (\\d\\d)s Left\"");
            Assert.True(left.Success, popup);
            // The shown hours times 60 plus minutes must lie within 2 minutes below to 1 above the
            // test's own count; for 5h 30m left that is 328 to 331.
            TimeSpan toMidnight = DateTime.Today.AddDays(1) - DateTime.Now;
            Assert.InRange(int.Parse(left.Groups[1].Value) * 60 + int.Parse(left.Groups[2].Value),
                (int)toMidnight.TotalMinutes - 2, (int)toMidnight.TotalMinutes + 1);
            Assert.Contains("dailyMissionIncomplete \"not done yet\"", popup);

            game.Do("tap HideDailyMission");
            // The quarter-second wait lets the popup finish hiding before the screen is read.
            game.Do("wait 0.25");
            Assert.DoesNotContain("DailyMission:", game.Do("screen"));
            // A newly drawn mission starts as not complete, even though yesterday's flag was 1.
            Assert.Equal(0, game.Pref("prefs_IsTodaysMissionComplete"));
        }
    }

    // The draw happens only when the stored last day is not today: the same day keeps the mission, and a
    // completed one leaves no badge.
    [Fact]
    public void DailyMissionIsDrawnOnlyOnANewDay()
    {
        DateTime today = DateTime.Now;
        // Mission index 0 is stored as done for today, so the game has no reason to draw a new
        // one.
        Menu.SavePrefs(Save, ("prefs_LastDayPlayed", today.Day), ("prefs_LastMonthPlayed", today.Month),
            ("prefs_TodaysMission", 0), ("prefs_IsTodaysMissionComplete", 1));
        using (var game = new GameSession(Save))
        {
            Assert.Contains("[ShowMenu]", game.Do("screen"));
            game.Do("tap ShowMenu");
            game.Do("tap ShowDailyMission");
            string popup = Menu.Line(game.Do("screen"), "DailyMission");
            Assert.Contains("dailyMissionComplete \"done!\"", popup);
            Assert.DoesNotContain("dailyMissionTimeLeftText", popup);
            Assert.Equal(0, game.Pref("prefs_TodaysMission"));
            Assert.Equal(1, game.Pref("prefs_IsTodaysMissionComplete"));
        }
        // Only the completion flag changes and the stored day is still today, so the reopened game
        // keeps mission 0; its text and the badge show it is open again.
        Menu.SavePrefs(Save, ("prefs_IsTodaysMissionComplete", 0));
        using (var game = new GameSession(Save))
        {
            Assert.Contains("[ShowMenu \"1\"]", game.Do("screen"));
            game.Do("tap ShowMenu");
            game.Do("tap ShowDailyMission");
            Assert.Contains("dailyMissionDescriptionText \"Jump out of a halfpipe and land on its other side /  and win 20 ski passes!\"",
                Menu.Line(game.Do("screen"), "DailyMission"));
        }
    }

    [Fact]
    public void SideMenuOpensProfileAchievementsAndMissions()
    {
        // The high score is passed as a string, so SavePrefs tags it as text.
        Menu.SavePrefs(Save, ("stats_PlayCount", 7), ("stats_HighScore", "1234"), ("stats_DailyMissionsCompleted", 2),
            ("stats_Character_Joey", 1), ("stats_Character_Anuk", 3));
        using (var game = new GameSession(Save))
        {
            Assert.DoesNotContain("SideMenu:", game.Do("screen"));
            game.Do("tap ShowMenu");
            Assert.Equal("  SideMenu: [ShowPlayerProfile] | [ShowDailyMission \"1\"] | [ShowAchievements] | [Missions] | [ShowLeaderboard]"
                + " | [OpenSettings] | [ShareHighscore] | [MoreApps]", Menu.Line(game.Do("screen"), "SideMenu"));

            game.Do("tap ShowPlayerProfile");
            string profile = Menu.Line(game.Do("screen"), "PlayerProfile");
            Assert.Contains("playCountText \"7\" | highestScoreText \"1,234\"", profile);
            // The favourite is the character with the higher stored count: Anuk with 3 over Joey
            // with 1.
            Assert.Contains("favoriteCharacter \"Anuk\" | dailyMissionsCompleted \"2\" | Username \"Player\"", profile);
            // The session has only just started, so the time played stays under ten seconds.
            Assert.Matches("timePlayedText \"00h 00m 0\\ds\"", profile);
            game.Do("tap HidePlayerProfile");
            Assert.DoesNotContain("PlayerProfile:", game.Do("screen"));

            // The list under its three category headers (the Test category is not listed); Early Bird's progress is one of the eight characters.
            game.Do("tap ShowAchievements");
            string list = game.Do("screen");
            // Headers are collected in screen order, so this also checks their order.
            string[] headers = Regex.Matches(list, "\\[Header\\] (\\w+):").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "Trick", "Challenge", "Collector" }, headers);
            Assert.Equal(Menu.Achievements().Count(a => (string)a["category"] != "Test"), Regex.Matches(list, "\\[Row\\] ").Count);
            // Early Bird's slider counts one of eight characters: 1/8 = 0.125, shown as 0.13.
            Assert.Contains("[Row] Early Bird: achievementTitle \"Early Bird\" | achievementDescripton \"Unlock every character.\" | achievementSlider 0.13/1", list);
            game.Do("tap HideAchievements");
            Assert.DoesNotContain("[Row]", game.Do("screen"));

            game.Do("tap Missions");
            // The missions screen holds nothing but its back button.
            Assert.Equal("== Missions ==\n  [MainMenuFromMenu]\n", game.Do("screen").Replace("\r", ""));
            game.Do("tap MainMenuFromMenu");
            string menu = game.Do("screen");
            Assert.StartsWith("== MainMenu ==", menu);
            // Coming back from Missions leaves the side menu open; ShowMenu toggles it, so the
            // next tap closes it.
            Assert.Contains("SideMenu:", menu);

            game.Do("tap ShowMenu");
            Assert.DoesNotContain("SideMenu:", game.Do("screen"));
        }
    }

    // Toggled back before the curtain has darkened, the curtain clears again along with the background.
    [Fact]
    public void ToggleBackgroundBackDuringTheFadeClearsTheCurtain()
    {
        using (var game = new GameSession(Save))
        {
            // The first tap starts the fade and hides StartGame at once; the second comes before
            // the curtain has darkened.
            game.Do("tap ToggleBackground");
            Assert.DoesNotContain("StartGame", game.Do("screen"));
            game.Do("tap ToggleBackground");
            game.Do("wait 1");
            Assert.Contains("[StartGame]", game.Do("screen"));
            // Get reads the static instance field, and dynamic then reaches the curtain's colour
            // alpha on its HideBackground component.
            dynamic menu = Menu.Get(game, "InfiniteRunner.Game.GUI.CanvasLogicMainMenu", "instance");
            Assert.True((float)menu.GetComponent(game.Type("HideBackground")).curtain.color.a <= 0f);
        }
    }

    [Fact]
    public void NameSetterStripsInvalidCharactersAndSendsTheNameToTheServer()
    {
        using (var game = new GameSession(Save))
        {
            // Two characters are under the minimum of three, so SetName is disabled and shows that
            // reason.
            game.Do("type OnInputValueChanged Ri");
            Assert.Contains("NameSetter: OnInputValueChanged <\"Ri\"> | SetNameDisabled \"at least 3 characters\"", game.Do("screen"));
            // The space and the characters <, > and | are removed, leaving "Rider1".
            game.Do("type OnInputValueChanged Ri der<>|1");
            Assert.Contains("NameSetter: OnInputValueChanged <\"Rider1\"> | [SetName]", game.Do("screen"));
            game.Do("tap SetName");
            string menu = game.Do("screen");
            Assert.DoesNotContain("NameSetter:", menu);
            Assert.Contains("Username \"Rider1\"", menu);
            Assert.Equal("Rider1", game.Pref("prefs_PlayerUsername"));
            // game.Store is the server store's JSON, so this shows the name was sent, not only
            // saved locally.
            Assert.Contains("\"displayName\": \"Rider1\"", game.Store);

            // Reopened, it holds the saved name; Set is refused while the stripped name is too short.
            game.Do("tap ShowNameSetter");
            Assert.Contains("OnInputValueChanged <\"Rider1\"> | [SetName]", game.Do("screen"));
            // The field keeps "a b" as typed and offers SetName; stripping happens on the tap,
            // which leaves "ab", two characters, so the name is refused.
            game.Do("type OnInputValueChanged a b");
            Assert.Contains("OnInputValueChanged <\"a b\"> | [SetName]", game.Do("screen"));
            game.Do("tap SetName");
            Assert.Contains("NameSetter: OnInputValueChanged <\"ab\"> | SetNameDisabled", game.Do("screen"));
            Assert.Equal("Rider1", game.Pref("prefs_PlayerUsername"));
            game.Do("tap HideNameSetter");
            Assert.DoesNotContain("NameSetter:", game.Do("screen"));
        }
    }

    [Fact]
    public void ShareNeedsTheNetworkAndMoreAppsOpensTheStore()
    {
        Menu.SavePrefs(Save, ("stats_HighScore", "1234"));
        using (var game = new GameSession(Save))
        {
            game.Do("tap ShowMenu");
            // The share text carries the saved high score and the rider Joey.
            Assert.Equal("Share: score 1234 with Joey\n", game.Do("tap ShareHighscore").Replace("\r", ""));
            Assert.Equal("OpenURL: https://play.google.com/store/apps/dev?id=DEVELOPER_ID\n", game.Do("tap MoreApps").Replace("\r", ""));
            game.Do("offline");
            // Offline, the share tap prints nothing and the info panel shows the error instead.
            Assert.Equal("", game.Do("tap ShareHighscore"));
            Assert.Contains("InfoPanel: infoPanelText \"Oops! ", game.Do("screen"));
        }
    }
}

// Helpers of the menu, settings and shop tests.
static class Menu
{
    // The screen line of one panel ("  Panel: ..."), or "" when it is not shown.
    public static string Line(string screen, string panel)
    {
        // Lines are matched on two spaces, the panel name, a colon and a space; only the first
        // match is returned, and ?? gives "" when none matches.
        return screen.Replace("\r", "").Split('\n').FirstOrDefault(l => l.StartsWith("  " + panel + ": ")) ?? "";
    }

    // Writes values into this device's saved PlayerPrefs (the phone's state before a start): an int,
    // or a string (a long the game keeps as text).
    public static void SavePrefs(string save, params (string key, object value)[] prefs)
    {
        // The prefs live in a device folder under the save directory; Player looks up the server
        // account by the same device id.
        string folder = Path.Combine(save, "0123456789abcdef");
        string path = Path.Combine(folder, "PlayerPrefs.json");
        Directory.CreateDirectory(folder);
        // An existing file is read and merged, so later calls keep earlier keys and overwrite only
        // the keys they pass.
        JsonObject file = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
        foreach (var (key, value) in prefs)
            file[key] = new JsonObject { ["type"] = value is int ? "int" : "string", ["value"] = JsonValue.Create(value) };
        File.WriteAllText(path, file.ToJsonString());
    }

    // This device's account in the server's store.
    public static JsonNode Player(GameSession game)
    {
        // First throws when no account lists this device id.
        return JsonNode.Parse(game.Store)["players"].AsArray().First(p => p["deviceIds"].AsArray().Any(d => (string)d == "0123456789abcdef"));
    }

    /// <summary>
    /// The game's achievement definitions; the tests read their enum_title, category, description,
    /// reward and is_daily.
    /// </summary>
    public static JsonArray Achievements()
    {
        // The file is read from the test's output folder, under Resources.
        string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "achievements.json"));
        return JsonNode.Parse(json)["achievementsList"].AsArray();
    }

    // A member of the game's objects in a session: a static first, then members of what it holds.
    public static object Get(GameSession game, string type, params string[] members)
    {
        // The first member is read with a null target, so it must be static; each later member is
        // read from the value before it.
        object value = null;
        Type t = game.Type(type);
        foreach (string member in members)
        {
            const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            FieldInfo f = t.GetField(member, any);
            // A field of the name wins over a property of it.
            value = f != null ? f.GetValue(value) : t.GetProperty(member, any).GetValue(value);
            // The next member is looked up on the value's runtime type, not on the declared type
            // of the field.
            t = value?.GetType();
        }
        return value;
    }
}
