/*
 * Drives the game through the side menu's Settings screen with text commands ("tap", "screen",
 * "wait", "quit") and checks the screen text, saved prefs and live game objects read by reflection
 * through Menu.Get. Each test opens a GameSession on Save. Tests that open a second session on the
 * same Save check which choices survive a restart. OpenSettings is the shared entry step and
 * returns the settings screen text. The developer row appears only when the session starts with
 * "--development".
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;

// Settings, opened from the side menu: its panels and links, the switches, the debug panel.
public class SettingsTests : GameTest
{
    /// <summary>
    /// Taps the menu button and then the settings entry, and returns the settings screen dump so
    /// callers can assert on it directly.
    /// </summary>
    static string OpenSettings(GameSession game)
    {
        game.Do("tap ShowMenu");
        game.Do("tap OpenSettings");
        return game.Do("screen");
    }

    [Fact]
    public void SettingsOpenCreditsLicencesMailAndLinksAndGoBack()
    {
        using (var game = new GameSession(Save))
        {
            string settings = OpenSettings(game);
            // Carriage returns are stripped so the multi-line expectation matches with either line
            // ending; both switches start on for a fresh save.
            Assert.Contains("== Settings ==\n  [GoBackSettings]\n  SettingsMenu: <OnMusicChange: on> | <OnSFXChange: on>", settings.Replace("\r", ""));
            // Not a development build: no developer panel.
            Assert.DoesNotContain("Debug:", settings);

            game.Do("tap SettingsCredits");
            Assert.Contains("  Credits: Credits \"", game.Do("screen"));
            game.Do("tap GoBackSettings");
            // The notifications entry opens the same credits panel as SettingsCredits, so both are
            // checked against the credits text.
            game.Do("tap SettingsNotifications");
            Assert.Contains("  Credits: Credits \"", game.Do("screen"));
            game.Do("tap GoBackSettings");
            Assert.Contains("  SettingsMenu: ", game.Do("screen"));

            game.Do("tap SettingsThirdPartyLibraries");
            Assert.Contains("ThirdPartyLibraries: [OnClick:LeanTween \"https://github.com/dentedpixel/LeanTween\"]", game.Do("screen"));
            // Tapping a library link returns only the OpenURL output line, not a screen; the link
            // target equals the one listed on the panel.
            Assert.Equal("OpenURL: https://github.com/dentedpixel/LeanTween\n", game.Do("tap OnClick:LeanTween").Replace("\r", ""));
            game.Do("tap GoBackSettings");

            // The expected mail link embeds the user id read from prefs, so the assertion holds
            // whatever id this session generated.
            string userId = (string)game.Pref("prefs_UserId");
            Assert.Equal("OpenURL: mailto:support@aldevik.example?subject=SnowRacer%20-%20Help%20%26%20Support&body=Hi%20AldeVik%2c"
                + "%0a%0a%0a%0a%0a%0a-----%0a%0aUser%20identification%3a%20" + userId + "%0aVersion%3a%201.0"
                + "%0aOperating%20system%3a%20Android%20OS%209%20%2f%20API-28%0aDevice%3a%20Android%20Phone\n",
                game.Do("tap SettingsHelpAndSupport").Replace("\r", ""));
            // Privacy and terms buttons are tapped straight from the settings panel after the help
            // link; each tap yields one OpenURL line.
            Assert.Equal("OpenURL: https://aldevik.example/games-privacy-policy/\n", game.Do("tap PrivacyPolicyButton").Replace("\r", ""));
            Assert.Equal("OpenURL: https://aldevik.example/games-terms-of-service/\n", game.Do("tap TermsOfServiceButton").Replace("\r", ""));

            // Going back from the top settings panel leaves Settings entirely, unlike the earlier
            // backs from sub-panels.
            game.Do("tap GoBackSettings");
            Assert.DoesNotContain("== Settings ==", game.Do("screen"));
        }
    }

    /// <summary>
    /// Collects mute flags in a fixed order: in-game, menu and crowd sources first, then every
    /// effect source; callers rely on Take(3) being those three.
    /// </summary>
    static bool[] Muted(GameSession game)
    {
        const string audio = "InfiniteRunner.Game.AudioManager";
        var sources = new List<object> { Menu.Get(game, audio, "instance", "inGameAudio"), Menu.Get(game, audio, "instance", "menuAudio"),
            Menu.Get(game, audio, "instance", "crowdAudio") };
        sources.AddRange(((IEnumerable)Menu.Get(game, audio, "instance", "soundEffectsAudio")).Cast<object>());
        // mute is read through reflection on each source object.
        return sources.Select(s => (bool)s.GetType().GetProperty("mute").GetValue(s)).ToArray();
    }

    /// <summary>
    /// Reads the extras of the last rewarded video ad request and joins them as key=value pairs
    /// with commas; an empty map gives "".
    /// </summary>
    static string AdRequestExtras(GameSession game)
    {
        var extras = (IDictionary<string, string>)Menu.Get(game, "GoogleMobileAds.Api.RewardBasedVideoAd", "Instance", "LastRequest", "Extras");
        return string.Join(",", extras.Select(e => e.Key + "=" + e.Value));
    }

    // Music mutes the two music sources, sound the crowd and the effects; both are kept and applied at the
    // next start. The interest-based ads choice is kept; the next ad request asks for non-personal ads.
    [Fact]
    public void SoundMusicAndAdsSwitchesAreKept()
    {
        using (var game = new GameSession(Save))
        {
            // Consent is accepted first; after that the interest-based ads switch shows on.
            game.Do("tap CheckboxPrivacyPolicy");
            game.Do("tap ContinueConsent");
            Assert.Contains("<OnInterestBasedAdsChange: on>", OpenSettings(game));
            Assert.DoesNotContain(true, Muted(game));

            game.Do("tap OnMusicChange");
            // Music mutes the in-game and menu sources only; the crowd stays unmuted until the
            // sound switch is used.
            Assert.Equal(new[] { true, true, false }, Muted(game).Take(3));
            game.Do("tap OnSFXChange");
            Assert.DoesNotContain(false, Muted(game));
            // quit ends the session so the next session on the same Save reads what this one kept.
            game.Do("quit");
        }
        using (var game = new GameSession(Save))
        {
            // The ads choice was still on when the first session ended, so this session's request
            // has no extras.
            Assert.Equal("", AdRequestExtras(game));
            // Both muted states are applied at start, before Settings is opened.
            Assert.DoesNotContain(false, Muted(game));
            Assert.Contains("<OnMusicChange: off> | <OnSFXChange: off> | <OnTutorialChange: on> | <OnInterestBasedAdsChange: on>", OpenSettings(game));
            game.Do("tap OnInterestBasedAdsChange");
            game.Do("tap OnMusicChange");
            // Music back on unmutes the two music sources while the crowd stays muted by the sound
            // switch.
            Assert.Equal(new[] { false, false, true }, Muted(game).Take(3));
            // Kept as ints: 1 for on, 0 for off.
            Assert.Equal(1, game.Pref("prefs_playAudio_Music"));
            Assert.Equal(0, game.Pref("prefs_playAudio_SFX"));
            Assert.Equal(0, game.Pref("prefs_interestBasedAds"));
            game.Do("quit");
        }
        // The ads switch turned off in the second session makes this session's ad request carry
        // npa=1.
        using (var game = new GameSession(Save))
            Assert.Equal("npa=1", AdRequestExtras(game));
    }

    /// <summary>
    /// Lists the names of the track generator's children in order, joined with commas, to show
    /// which pieces the start track is built from.
    /// </summary>
    static string StartTrack(GameSession game)
    {
        var names = new List<string>();
        foreach (object child in (IEnumerable)Menu.Get(game, "InfiniteRunner.InfiniteGenerator.InfiniteObjectGenerator", "instance", "transform"))
            names.Add((string)child.GetType().GetProperty("name").GetValue(child));
        return string.Join(",", names);
    }

    [Fact]
    public void TutorialSwitchRebuildsTheStartTrack()
    {
        using (var game = new GameSession(Save))
        {
            Assert.Contains("Lane_Tutorial", StartTrack(game));
            Assert.Contains("<OnTutorialChange: on>", OpenSettings(game));
            // Turning the tutorial off marks it done (prefs_TutorialDone 1) and rebuilds the start
            // track without any tutorial piece.
            game.Do("tap OnTutorialChange");
            Assert.DoesNotContain("Tutorial", StartTrack(game));
            Assert.Equal(1, game.Pref("prefs_TutorialDone"));
            // Turning it on again clears the mark to 0 and restores the tutorial lane.
            game.Do("tap OnTutorialChange");
            Assert.Contains("Lane_Tutorial", StartTrack(game));
            Assert.Equal(0, game.Pref("prefs_TutorialDone"));
        }
    }

    [Fact]
    public void DebugPanelAddsCoinsResetsAndThrows()
    {
        // The "--development" argument makes the debug row appear in Settings.
        using (var game = new GameSession(Save, "--development"))
        {
            game.Do("tap CheckboxPrivacyPolicy");
            game.Do("tap ContinueConsent");
            Assert.Contains("  Debug: [ResetPlayerPrefs] | [ResetAchievements] | [ThrowException] | [AddCoins]", OpenSettings(game));

            game.Do("tap AddCoins");
            // The two-second wait lets the info panel appear before the screen is read.
            game.Do("wait 2");
            string screen = game.Do("screen");
            Assert.Contains("InfoPanel: infoPanelText \"Added 20,000 coins to your account..\"", screen);
            Assert.Equal(20000, game.Pref("SIS_funds_coins"));
            // Index 0 of the player's currencies is coins, matching the coins pref.
            Assert.Equal(20000, (int)Menu.Player(game)["currencies"][0]);
            game.Do("tap Ok");

            game.Do("tap ResetAchievements");
            Assert.Contains("infoPanelText \"Reset achievements successfully...\"", game.Do("screen"));
            game.Do("tap Ok");

            game.Do("tap ThrowException");
            // The thrown exception shows up in the session log, not on the screen.
            Assert.Contains("Exception: System.Exception: Debug exception thrown by user..", game.Log.ToString());

            game.Do("tap ResetPlayerPrefs");
            Assert.Contains("infoPanelText \"Successfully reset player prefs..\"", game.Do("screen"));
            // Resetting clears every checked pref, consent included, so both read back as null.
            Assert.Null(game.Pref("prefs_acceptedPrivacyPolicy"));
            Assert.Null(game.Pref("SIS_funds_coins"));
        }
    }
}
