using System;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// The single-player run, each job reached from the main menu as a player reaches it. The seed
// picks the track after the two startup platforms (from 135 m on, some 14 s after the tap on StartGame);
// the times below are where that track brings the rider to what the job needs. Where the rider is and
// how high the screen does not print: that is read off the rider, as the player sees it.
public class RunTests : GameTest
{
    static readonly string[] PastConsentTutorialOff =
        { "tap CheckboxPrivacyPolicy", "tap ContinueConsent", "tap ShowMenu", "tap OpenSettings", "tap OnTutorialChange", "tap GoBackSettings", "tap ShowMenu" };

    // A phone past the consent with the tutorial switched off in the settings (else the first run
    // rides the tutorial's track).
    GameSession Ready(int seed)
    {
        var game = new GameSession(Save, "--seed", seed.ToString());
        Play(game, PastConsentTutorialOff);
        return game;
    }

    // A phone that played earlier today: past the consent, the tutorial off, and today's daily mission
    // the one given (it is drawn at random on a new day).
    GameSession PlayedToday(int seed, string mission)
    {
        using (var first = new GameSession(Save))
        {
            Play(first, PastConsentTutorialOff);
            SetPref(first, "prefs_TodaysMission", (int)Enum.Parse(first.Type("InfiniteRunner.Game.AchievementTitle"), mission));
            first.Do("quit");
        }
        return new GameSession(Save, "--seed", seed.ToString());
    }

    // The actions in turn; then what is on the screen.
    static string Play(GameSession game, params string[] actions)
    {
        foreach (string action in actions)
        {
            string printed = game.Do(action);
            Assert.False(printed.StartsWith("error:"), action + ": " + printed);
        }
        return game.Do("screen");
    }

    static string Line(string screen, string panel)
    {
        Match m = Regex.Match(screen, "^  " + panel + ": (.*)$", RegexOptions.Multiline);
        return m.Success ? m.Groups[1].Value : "";
    }

    static int Number(string screen, string text)
    {
        Match m = Regex.Match(screen, text + " \"([\\d,]+)\"");
        Assert.True(m.Success, text + " in " + screen);
        return int.Parse(m.Groups[1].Value.Replace(",", ""));
    }

    static dynamic Rider(GameSession game)
    {
        return game.Type("InfiniteRunner.Player.PlayerController").GetField("instance").GetValue(null);
    }

    static float X(GameSession game) { return (float)Rider(game).transform.position.x; }
    static float Y(GameSession game) { return (float)Rider(game).transform.position.y; }

    static void SetPref(GameSession game, string key, object value)
    {
        var values = (IDictionary)game.Type("UnityEngine.PlayerPrefs").GetProperty("Values", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        values[key] = value;
    }

    // ---- the start ------------------------------------------------------------------------------

    [Fact]
    public void StartFromTheMenuCountsDownWhileAHeldTouchChargesTheStart()
    {
        using (GameSession game = Ready(1))
        {
            Assert.Contains("countdownText \"Ready?\"", Play(game, "tap StartGame", "wait 1.5"));
            Assert.Contains("accuracySlider 0.87/1 | sliderStatusText \"Perfect!\"", Play(game, "hold 0.7"));
            Assert.Contains("sliderStatusText \"Too High!\"", Play(game, "hold 0.5"));
            Assert.Contains("countdownText \"Set...\"", Play(game, "wait 0.25"));
            string run = Play(game, "wait 2");
            Assert.StartsWith("== InGame ==", run);
            Assert.True(Number(Play(game, "wait 1"), "textScore") > Number(run, "textScore"));
        }
    }

    [Fact]
    public void StartFromTheDailyMissionPopup()
    {
        using (GameSession game = Ready(1))
        {
            Assert.Contains("[StartGameFromDaily]", Line(Play(game, "tap ShowMenu", "tap ShowDailyMission", "wait 0.25"), "DailyMission"));
            string countdown = Play(game, "tap StartGameFromDaily", "wait 1");
            Assert.StartsWith("== Countdown ==", countdown);
            Assert.DoesNotContain("SideMenu:", countdown);
            Assert.StartsWith("== InGame ==", Play(game, "wait 5"));
        }
    }

    // ---- tutorial, pause -------------------------------------------------------------------------

    [Fact]
    public void FirstRunIsTheTutorialPausedUntilTheAskedSwipe()
    {
        using (var game = new GameSession(Save, "--seed", "1"))
        {
            string asked = Play(game, "tap CheckboxPrivacyPolicy", "tap ContinueConsent", "tap StartGame", "wait 6");
            Assert.Contains("tutorialLabelText \"Swipe Up\"", asked);
            // Held until the asked swipe: the score stands still, another swipe is not taken.
            string held = Play(game, "swipe left", "wait 1");
            Assert.Contains("tutorialLabelText \"Swipe Up\"", held);
            Assert.Equal(Number(asked, "textScore"), Number(held, "textScore"));
            Assert.Equal(0f, X(game));

            Assert.Contains("tutorialLabelText \"Swipe Down\"", Play(game, "swipe up", "wait 2"));
            Assert.Contains("tutorialLabelText \"Swipe Left\"", Play(game, "swipe down", "wait 2"));
            Assert.Contains("tutorialLabelText \"Swipe Right\"", Play(game, "swipe left", "wait 2.5"));
            Assert.Null(game.Pref("prefs_TutorialDone"));
            string done = Play(game, "swipe right", "wait 4");
            Assert.Contains("goodLuckLabel \"Good luck!\"", done);
            Assert.StartsWith("== InGame ==", done);
            Assert.Equal(1, game.Pref("prefs_TutorialDone"));
        }
    }

    [Fact]
    public void PauseFreezesTheRunItsSoundButtonIsKeptAndResumeGoesOn()
    {
        using (GameSession game = Ready(1))
        {
            Play(game, "tap ShowMenu", "tap OpenSettings", "tap OnMusicChange", "tap GoBackSettings", "tap ShowMenu");
            // Paused in the countdown, resumed: the countdown goes on and the run starts.
            Assert.StartsWith("== Pause ==", Play(game, "tap StartGame", "wait 2", "tap Pause", "wait 2"));
            Assert.StartsWith("== Countdown ==", Play(game, "tap ResumeCross"));
            string run = Play(game, "wait 6");
            Assert.StartsWith("== InGame ==", run);
            Assert.True(Number(run, "textScore") > 0);

            // The sound button: mixed (the music was switched off in the settings), then all off, then all on.
            string paused = Play(game, "tap Pause");
            Assert.Contains("[OnSoundButtonClick \"mixed\"]", paused);
            Assert.Contains("totalTicketsText \"0\"", paused);
            Assert.StartsWith("== Pause ==", Play(game, "wait 2"));
            Assert.Contains("[OnSoundButtonClick]", Play(game, "tap OnSoundButtonClick"));
            Assert.Equal(0, game.Pref("prefs_playAudio_Music"));
            Assert.Equal(0, game.Pref("prefs_playAudio_SFX"));
            Assert.Contains("[OnSoundButtonClick \"on\"]", Play(game, "tap OnSoundButtonClick"));
            Assert.Equal(1, game.Pref("prefs_playAudio_Music"));
            Assert.Equal(1, game.Pref("prefs_playAudio_SFX"));

            // Nothing ran while paused; the run picks up speed again from a slow motion.
            string back = Play(game, "tap ResumeButton");
            Assert.InRange(Number(back, "textScore"), Number(run, "textScore"), Number(run, "textScore") + 5);
            Assert.True(Number(Play(game, "wait 5"), "textScore") > Number(back, "textScore") + 30);
        }
    }

    [Fact]
    public void FromPauseTheRunRestartsEndsOrGoesBackToTheMenu()
    {
        using (GameSession game = Ready(1))
        {
            string first = Play(game, "tap StartGame", "wait 8");
            Assert.StartsWith("== Countdown ==", Play(game, "tap Pause", "tap Restart"));
            string again = Play(game, "wait 6");
            Assert.True(Number(again, "textScore") < Number(first, "textScore"));

            string menu = Play(game, "tap Pause", "tap MainMenuFromGame", "wait 0.5");
            Assert.Contains("Scores: Highscore \"0\" | LastScore \"0\"", menu);
            Assert.Contains("Coins \"0\"", Line(menu, "TopBar"));

            Play(game, "tap StartGame", "wait 8");
            string ended = Play(game, "tap Pause", "tap EndGameFromPause", "wait 0.5");
            Assert.StartsWith("== NewHighscore ==", ended);
        }
    }

    // ---- swipes and the track --------------------------------------------------------------------

    [Fact]
    public void SwipesChangeLaneStumbleAtTheEdgeDuckAndJump()
    {
        using (GameSession game = Ready(9))
        {
            dynamic camera = game.Type("UnityEngine.Camera").GetProperty("main").GetValue(null);
            Play(game, "tap StartGame", "wait 6", "swipe left");
            Assert.Equal(-2f, X(game), 1);
            Assert.Equal(3.2f, (float)camera.transform.position.y, 2);
            // Pushing out of the last lane only stumbles, with a shake of the camera.
            Play(game, "swipe left");
            Assert.Equal(-2f, X(game));
            Assert.NotEqual(3.2f, (float)camera.transform.position.y, 2);
            Play(game, "swipe right");

            // Ducked under an arch in the middle lane.
            string under = Play(game, "wait 9.55", "swipe down", "wait 2");
            Assert.StartsWith("== InGame ==", under);

            // Over a fence; a second swipe up in the air jumps again on landing.
            Play(game, "wait 5.35", "swipe up");
            Assert.True(Y(game) > 2f);
            Play(game, "wait 0.25", "swipe up", "wait 0.25");
            Assert.True(Y(game) > 1.5f);
            Assert.StartsWith("== InGame ==", Play(game, "wait 2"));
        }
    }

    // Six fingers put down 100 px apart, held still; the first lifts after a tap. No finger takes another's
    // start point for a swipe, and the sixth, past the five the game follows, is left alone.
    [Fact]
    public void FingersHeldStillTogetherMakeNoSwipe()
    {
        using (GameSession game = Ready(9))
        {
            Play(game, "tap StartGame", "wait 6");
            MethodInfo touch = game.Type("UnityEngine.Engine").GetMethod("Touch");
            for (int finger = 0; finger < 6; finger++)
            {
                object at = Activator.CreateInstance(game.Type("UnityEngine.Vector2"), 200f + 100f * finger, 500f);
                foreach (string phase in finger == 0 ? new[] { "Began", "Ended" } : new[] { "Began", "Moved", "Moved", "Ended" })
                    touch.Invoke(null, new[] { finger, Enum.Parse(game.Type("UnityEngine.TouchPhase"), phase), at });
            }
            Play(game, "wait 1");
            Assert.Equal(0f, X(game));
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }
    }

    [Fact]
    public void HalfpipeKickerThrowsTheRiderUpTheWallAndTheLandingTurnsInward()
    {
        using (GameSession game = Ready(19))
        {
            // In the left lane into the halfpipe: its kicker throws far higher than a jump (2.4).
            Play(game, "tap StartGame", "wait 12", "swipe left", "wait 4");
            Assert.Equal(-2f, X(game));
            Assert.True(Y(game) > 4f, "" + Y(game));
            // Landing on the pipe sends the rider a lane inward; on the pipe a swipe up is no jump.
            Play(game, "wait 1");
            Assert.Equal(0f, Y(game), 2);
            Assert.Equal(0f, X(game));
            Assert.StartsWith("== InGame ==", Play(game, "swipe up"));
            Assert.Equal(0f, Y(game), 2);
        }
    }

    [Fact]
    public void KickerLandsTheRiderGrindingOnARailAndARampOnABusTop()
    {
        using (GameSession game = Ready(41))
        {
            dynamic rider = Rider(game);
            dynamic snow = rider.charManager.GetActiveCharModelHelper().snowlineParticles[0];
            Play(game, "tap StartGame", "wait 14");
            Assert.True((bool)snow.emission.enabled);
            // A kicker in the middle lane, a rail behind it: the rider grinds along its top, sparks flying.
            Play(game, "wait 2.25");
            Assert.Equal(0.8f, Y(game), 2);
            Assert.True((bool)rider.grindSparkles.emission.enabled);
            Assert.False((bool)snow.emission.enabled);
            // Up the ramp, thrown by its kicker, onto the bus and along its roof, where no snow flies.
            Play(game, "wait 1.25");
            Assert.Equal(0f, Y(game), 2);
            Assert.True((bool)snow.emission.enabled);
            Play(game, "wait 4");
            Assert.True(Y(game) > 4f);
            Play(game, "wait 1");
            Assert.Equal(3f, Y(game), 2);
            Assert.False((bool)snow.emission.enabled);
            Assert.False((bool)rider.grindSparkles.emission.enabled);
            Assert.StartsWith("== InGame ==", Play(game, "wait 1.5"));
            Assert.Equal(0f, Y(game), 2);
        }
    }

    [Fact]
    public void RiderFollowsTheGroundDropsOffEdgesAndFallsIntoAPit()
    {
        using (GameSession game = Ready(139))
        {
            // Up a ramp with its slope.
            Play(game, "tap StartGame", "wait 15");
            float low = Y(game);
            Play(game, "wait 0.25");
            Assert.InRange(low, 0.5f, Y(game) - 0.5f);
            Assert.InRange(Y(game), 1.5f, 2.5f);
            // Along the bus roof, then down off its end.
            Play(game, "wait 1.25");
            Assert.Equal(3f, Y(game), 2);
            Play(game, "wait 1");
            Assert.InRange(Y(game), 0.1f, 2.9f);
            Play(game, "wait 0.5");
            Assert.Equal(0f, Y(game), 2);
            // Into the pit: the run is over while the rider falls to its floor.
            Play(game, "wait 5");
            Assert.True(Y(game) < 0f);
            string over = Play(game, "wait 1.25");
            Assert.Equal(-12f, Y(game), 2);
            Assert.StartsWith("== BuySkipasses ==", over);
        }
    }

    // ---- coins, power-ups, score -------------------------------------------------------------------

    [Fact]
    public void CoinsOfTheLaneAndWithTheMagnetAllLanesComeInAndASkiPassShowsItsCount()
    {
        using (GameSession game = Ready(64))
        {
            // The two coin rows of the middle lane at the start: 8 and 12.
            string start = Play(game, "tap StartGame", "wait 14");
            Assert.Equal(20, Number(start, "textCoins"));
            Assert.DoesNotContain("secondaryCoinsGroup", start);
            // With the magnet (its bar running) a row of the outer lanes flies in too, 12 more than the
            // middle lane's 8 + 6 up to there.
            Assert.Contains("powerUpMagnet: timeLeft", Play(game, "wait 6"));
            string pulled = Play(game, "wait 3");
            Assert.True(Number(pulled, "textCoins") > 20 + 8 + 6 + 12, pulled);
            // A ski pass: its count slides in for 5 s.
            Assert.Equal(1, Number(Line(pulled, "secondaryCoinsGroup"), "textSecondaryCoins"));
            Assert.DoesNotContain("secondaryCoinsGroup", Play(game, "wait 5.5"));
        }
    }

    static int Bar(string screen, string powerUp)
    {
        Match m = Regex.Match(screen, powerUp + ": timeLeft (\\d+)%");
        return m.Success ? int.Parse(m.Groups[1].Value) : -1;
    }

    [Fact]
    public void PowerUpsRunOnTheirBarsAgainInFullWhenTakenAgainAndEnd()
    {
        using (GameSession game = Ready(246))
        {
            dynamic rider = Rider(game);
            dynamic wings = rider.charManager.GetActiveCharModelHelper().wings;
            Assert.True(Bar(Play(game, "tap StartGame", "wait 16"), "powerUp2xCoins") > 90);
            string taken = Play(game, "swipe right", "wait 1.5");
            Assert.True(Bar(taken, "powerUpInvincibility") > 90);
            Assert.True((bool)wings.activeSelf);
            taken = Play(game, "swipe left", "wait 1.5");
            Assert.True(Bar(taken, "powerUpMagnet") > 90);
            Assert.True((bool)rider.thisExtraMagnetBoxCollider.gameObject.activeSelf);
            // Draining; a second magnet fills its bar again.
            int before = Bar(Play(game, "swipe right", "wait 3"), "powerUpMagnet");
            Assert.InRange(before, 50, 70);
            Assert.True(Bar(Play(game, "wait 1"), "powerUpMagnet") > 90);
            // Double coins (10 s) and wings (8 s) are over; the magnet goes on from its refill.
            string later = Play(game, "wait 4");
            Assert.Equal(-1, Bar(later, "powerUp2xCoins"));
            Assert.Equal(-1, Bar(later, "powerUpInvincibility"));
            Assert.False((bool)wings.activeSelf);
            Assert.InRange(Bar(later, "powerUpMagnet"), 40, 60);
            Assert.Equal(-1, Bar(Play(game, "wait 6"), "powerUpMagnet"));
            Assert.False((bool)rider.thisExtraMagnetBoxCollider.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ScoreCountsTheDistanceTimesTheMultiplierOnTheHud()
    {
        using (GameSession game = Ready(189))
        {
            dynamic data = game.Type("InfiniteRunner.Game.DataManager").GetField("instance").GetValue(null);
            string one = Play(game, "tap StartGame", "wait 14");
            Assert.Equal("1", Regex.Match(one, "textScoreMultiplier \"(\\d+)\"").Groups[1].Value);
            Assert.Equal((int)(float)data.GetDistance(), Number(one, "textScore"));
            int perSecond = Number(Play(game, "wait 1"), "textScore") - Number(one, "textScore");
            Assert.InRange(perSecond, 14, 17);
            // The x2 power-up in the left lane doubles what a metre scores.
            string two = Play(game, "swipe left", "wait 2.5");
            Assert.Contains("textScoreMultiplier \"2\"", two);
            Assert.InRange(Number(Play(game, "wait 1"), "textScore") - Number(two, "textScore"), 2 * perSecond - 2, 2 * perSecond + 3);
        }
    }

    // ---- hits, crash, revive -------------------------------------------------------------------------

    static bool Flash(GameSession game)
    {
        dynamic hud = game.Type("InfiniteRunner.Game.GUI.CanvasLogicInGame").GetField("instance").GetValue(null);
        return (bool)hud.overlayObj.activeSelf;
    }

    [Fact]
    public void LowObstacleStumblesAFullOneCrashesAndWingsTakeOneCrash()
    {
        using (GameSession game = Ready(10))
        {
            // The electric box (half a hit): a flash, a stumble onto it, and the run goes on.
            Play(game, "tap StartGame", "wait 9", "swipe left", "wait 5.5");
            Assert.False(Flash(game));
            Assert.StartsWith("== InGame ==", Play(game, "wait 0.5"));
            Assert.True(Flash(game));
            Assert.Equal(-2f, X(game));
            // A pole: the run is over.
            Assert.StartsWith("== BuySkipasses ==", Play(game, "wait 3"));
        }
        using (GameSession game = Ready(151))
        {
            dynamic wings = Rider(game).charManager.GetActiveCharModelHelper().wings;
            Assert.Contains("powerUpInvincibility", Play(game, "tap StartGame", "wait 16", "swipe right", "wait 1.5"));
            // Into a fence with the wings: they are gone, a flash, and the rider rides on from a safe
            // lane behind it.
            Play(game, "swipe left", "wait 4");
            Assert.True((bool)wings.activeSelf);
            string saved = Play(game, "wait 0.5");
            Assert.StartsWith("== InGame ==", saved);
            Assert.False((bool)wings.activeSelf);
            Assert.True(Flash(game));
            Assert.DoesNotContain("powerUpInvincibility", saved);
            Assert.Equal(2f, X(game));
            Assert.StartsWith("== InGame ==", Play(game, "wait 3"));
        }
    }

    [Fact]
    public void HitsFromTheSideOrFromBelowAreNoCrash()
    {
        using (GameSession game = Ready(6))
        {
            // Steering into the side of a bus alongside bounces the rider back into the lane.
            Play(game, "tap StartGame", "wait 19", "swipe right");
            Assert.Equal(0f, X(game), 2);
            Assert.StartsWith("== InGame ==", Play(game, "wait 0.5"));
            Play(game, "wait 0.5", "swipe right");
            Assert.Equal(2f, X(game), 1);
        }
        using (GameSession game = Ready(9))
        {
            // Getting up from a duck under a footbridge knocks the rider back 10 m: no crash.
            dynamic rider = Rider(game);
            Play(game, "tap StartGame", "wait 10", "swipe left", "wait 5.25", "swipe down", "wait 1");
            Assert.Equal(-10f, (float)rider.TargetOffsetDist);
            Assert.StartsWith("== InGame ==", Play(game, "wait 1"));
        }
    }

    static float Slider(string screen)
    {
        return float.Parse(Regex.Match(screen, "progressBarSlider ([\\d.]+)/5").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    [Fact]
    public void CrashWithoutSkipassesOffersToBuyThemUntilTheBarRunsOutThenTheResults()
    {
        using (GameSession game = Ready(1))
        {
            string offer = Play(game, "tap StartGame", "wait 17.5");
            Assert.StartsWith("== BuySkipasses ==", offer);
            Assert.Contains("skipassesNeededText \"You need 10 skipasses to revive!\"", offer);
            Assert.Contains("totalTicketsText \"0\"", offer);
            Assert.DoesNotContain("[Revive]", offer);
            string later = Play(game, "wait 2");
            Assert.Equal(Slider(offer) - 2f, Slider(later), 1);
            Assert.Equal(1, game.Pref("stats_FailCount"));
            string results = Play(game, "wait 3");
            Assert.StartsWith("== NewHighscore ==", results);
        }
    }

    // Into the halfpipe in the left lane; two swipes right in the air land the rider on its other side.
    static readonly string[] Switcheroo = { "tap StartGame", "wait 12", "swipe left", "wait 3.25", "swipe right", "swipe right", "wait 1" };

    [Fact]
    public void AchievementPaysSkipassesIntoTheRunThatPayARevive()
    {
        using (GameSession game = PlayedToday(38, "LuckyMe"))
        {
            string trick = Play(game, Switcheroo);
            Assert.Contains("Toast: textNotification \"Switcheroo completed!\" | textNotificationReward \"+10\"", trick);
            int passes = Number(Line(trick, "secondaryCoinsGroup"), "textSecondaryCoins");
            Assert.True(passes >= 10);
            Assert.Equal(1, game.Pref("Ach_Switcheroo"));
            Assert.Contains("\"Switcheroo\"", game.Store);

            // Crashed: a revive costs 10 of them; paid, the rider rides on from a free lane.
            string offer = Play(game, "wait 8.5");
            Assert.StartsWith("== Revive ==", offer);
            Assert.Contains("reviveCostText \"10\"", offer);
            Assert.Equal(passes, Number(offer, "totalTicketsText"));
            Assert.StartsWith("== InGame ==", Play(game, "tap Revive", "wait 1"));
            Assert.Equal(2f, X(game));
            // The next revive costs twice as much: more than is left.
            string again = Play(game, "wait 7");
            Assert.StartsWith("== BuySkipasses ==", again);
            Assert.Contains("You need 20 skipasses to revive!", again);
            Assert.Equal(passes - 10, Number(again, "totalTicketsText"));
            Play(game, "tap Close");
            Assert.Equal(passes - 10, game.Pref("SIS_funds_skipass"));
        }
    }

    [Fact]
    public void TodaysMissionDonePaysTwiceAndIsMarkedDone()
    {
        using (GameSession game = PlayedToday(38, "Switcheroo"))
        {
            string trick = Play(game, Switcheroo);
            Assert.Contains("Toast: textNotification \"Jump out of a halfpipe and land on its other side.\" | textNotificationReward \"+20\"", trick);
            Assert.True(Number(Line(trick, "secondaryCoinsGroup"), "textSecondaryCoins") >= 20);
            Assert.Equal(1, game.Pref("prefs_IsTodaysMissionComplete"));
            Assert.Equal(1, game.Pref("stats_DailyMissionsCompleted"));
            Assert.Null(game.Pref("Ach_Switcheroo"));

            string menu = Play(game, "tap Pause", "tap MainMenuFromGame", "wait 0.5", "tap ShowMenu", "tap ShowDailyMission", "wait 0.5");
            Assert.Contains("dailyMissionComplete \"done!\"", Line(menu, "DailyMission"));
        }
    }

    // ---- the end of a run ----------------------------------------------------------------------------

    [Fact]
    public void RunIsSavedANewBestGetsItsScreenAndReplayAndHomeFollow()
    {
        using (GameSession game = Ready(1))
        {
            string best = Play(game, "tap StartGame", "wait 17.5", "tap Close", "wait 3");
            Assert.StartsWith("== NewHighscore ==", best);
            string results = Play(game, "tap OnClickContinue");
            Assert.StartsWith("== GameOver ==", results);
            int score = Number(results, "gameOverScoreText"), coins = Number(results, "gameOverLevelCoinsText");
            Assert.Equal(Number(best, "newHighScoreText"), score);
            Assert.Equal(coins, Number(results, "gameOverTotalCoinsText"));
            Assert.Equal(score.ToString(), game.Pref("stats_HighScore"));
            Assert.Equal(score.ToString(), game.Pref("stats_LastScore"));
            Assert.Equal(1, game.Pref("stats_PlayCount"));
            Assert.Equal("0,0," + score, game.Pref("prefs_DeathDist"));
            Assert.Equal(coins, game.Pref("SIS_funds_coins"));
            string store = game.Store;
            Assert.Matches("\"SR_Leaderboard_Main\": \\{\\s*\"value\": " + score + ",", store);
            Assert.Matches("\"currencies\": \\[\\s*" + coins + ",", store);
            Assert.Contains("\"lastScore\": \"" + score + "\"", store);

            // Replayed and ended from pause below the best: the results without the best's screen;
            // the leaderboard keeps the best, nothing more is submitted to it. The replay's ride in
            // its lane counts for Stay in Track from its start (its 750 m cut to 40 m here).
            object rider = Rider(game);
            var limits = (IDictionary)rider.GetType().GetField("achConsDict", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rider);
            limits[Enum.Parse(game.Type("InfiniteRunner.Player.PlayerController+AchCons"), "stayInTrack_distance")] = 40;
            Assert.StartsWith("== Countdown ==", Play(game, "tap ReplayFromGameOver"));
            Assert.Contains("Toast: textNotification \"Stay in Track completed!\"", Play(game, "wait 8"));
            string second = Play(game, "tap Pause", "tap EndGameFromPause", "wait 0.5");
            Assert.StartsWith("== GameOver ==", second);
            int lower = Number(second, "gameOverScoreText");
            Assert.InRange(lower, 1, score - 1);
            Assert.Equal(coins + Number(second, "gameOverLevelCoinsText"), Number(second, "gameOverTotalCoinsText"));
            Assert.Equal(lower.ToString(), game.Pref("stats_LastScore"));
            Assert.Matches("\"SR_Leaderboard_Main\": \\{\\s*\"value\": " + score + ",", game.Store);
            Assert.Single(Regex.Matches(game.Log.ToString(), "Update highscore successfully"));

            // Ended in the countdown: no score, and the last score stays.
            Assert.Contains("gameOverScoreText \"0\"", Play(game, "tap ReplayFromGameOver", "wait 1", "tap Pause", "tap EndGameFromPause", "wait 0.5"));
            Assert.Equal(lower.ToString(), game.Pref("stats_LastScore"));

            string home = Play(game, "tap BackFromGameOver", "wait 0.5");
            Assert.Contains("Scores: Highscore \"" + score + "\" | LastScore \"" + lower + "\"", home);
            Assert.Contains("Coins \"" + Number(second, "gameOverTotalCoinsText") + "\"", home);

            // Quit in the menu: three runs stay three plays, and the time played grows once by this launch's time.
            game.Do("quit");
            Assert.Equal(3, game.Pref("stats_PlayCount"));
            Assert.Equal(Number(second, "gameOverTotalCoinsText"), game.Pref("stats_CoinsCollected"));
            Assert.Equal(game.Type("UnityEngine.Time").GetProperty("time").GetValue(null), game.Pref("stats_TimePlayed"));
        }
    }
}
