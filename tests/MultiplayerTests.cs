using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

// Multiplayer races through the GameSparks matchmaking and RT stand-ins: alone, the match runs with this
// one rider; `opponent join` adds the stand-in for a second phone (it answers the start handshake, never rides).
public class MultiplayerTests : GameTest
{
    const string Lobby = "== MultiplayerLobby ==", Looking = "status: looking \"looking for a player...\"";

    // The tutorial would pause every first run (online the pause screen only covers the race); a player who knows
    // the game switches it off.
    static GameSession Start(string save, int? seed)
    {
        var game = seed == null ? new GameSession(save) : new GameSession(save, "--seed", seed.ToString());
        foreach (string action in new[] { "tap ShowMenu", "tap OpenSettings", "tap OnTutorialChange", "tap GoBackSettings", "tap ShowMenu" })
            game.Do(action);
        return game;
    }

    // Lets the game run in steps of a quarter second until the screen shows the text; returns that screen.
    static string Until(GameSession game, string text, float seconds)
    {
        string screen = "";
        for (float t = 0f; t <= seconds; t += 0.25f)
        {
            screen = game.Do("screen");
            if (screen.Contains(text)) return screen;
            game.Do("wait 0.25");
        }
        throw new Xunit.Sdk.XunitException("no '" + text + "' within " + seconds + " s; last screen:\n" + screen + "\nlog:\n" + game.Log);
    }

    // A field or property of one of the game's objects, or of a static (obj null, type given).
    static object Get(object obj, string member, Type type = null)
    {
        for (Type t = type ?? obj.GetType(); t != null; t = t.BaseType)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            FieldInfo f = t.GetField(member, any);
            if (f != null) return f.GetValue(obj);
            PropertyInfo p = t.GetProperty(member, any);
            if (p != null) return p.GetValue(obj);
        }
        throw new MissingMemberException(type?.Name ?? obj.GetType().Name, member);
    }

    static object Instance(GameSession game, string type) { return Get(null, "instance", game.Type(type)); }

    // The appearance rules of the online lanes (the multiplayer manager's prefabs).
    static IEnumerable<dynamic> OnlineLaneRules(GameSession game)
    {
        object manager = ((dynamic)Get(Instance(game, "_App"), "multiplayerContent"))
            .GetComponent(game.Type("InfiniteRunner.InfiniteGenerator.InfiniteObjectManager_Multiplayer"));
        foreach (dynamic lane in (Array)Get(manager, "platforms"))
            yield return lane.GetComponent(game.Type("InfiniteRunner.InfiniteGenerator.AppearanceRules"));
    }

    static bool Connected(GameSession game)
    {
        object gsm = Instance(game, "GameSparksManager");
        return (bool)Get(gsm.GetType().GetMethod("GetRTSession").Invoke(gsm, null), "Ready");
    }

    [Fact]
    public void AloneTheMatchRunsWithThisOneRider()
    {
        using (var game = Start(Save, 1))
        {
            game.Do("tap Multiplayer");
            string lobby = game.Do("screen");
            Assert.Contains(Lobby + "\n  left " + Looking + "\n  main caption: nick \"Nickname\"", lobby);
            Assert.Contains("right " + Looking, lobby);

            // The rank (first of one) stands where the score stands offline.
            Assert.Contains("== InGame ==\n  textScore \"1\"", Until(game, "== InGame ==", 8f));
            string log = game.Log.ToString();
            foreach (string step in new[] { "Players:1", "RT Session Connected", "MatchReady", "OnPlayerConnected Lobby 1", "START GAME",
                "multiplayerLaneList[64]", "SyncClock Packet received", "EveryoneReady Packet received" })
                Assert.Contains(step, log);
        }
    }

    static ICollection Riders(GameSession game)
    {
        return ((IDictionary)Get(Instance(game, "InfiniteRunner.Game.GameManager"), "AllPlayer")).Keys;
    }

    // The opponent's rider shows in the lobby and rides in the race; when it leaves, its rider is taken out.
    [Fact]
    public void TheOpponentsRiderShowsInTheLobbyAndTheRaceUntilItLeaves()
    {
        using (var game = Start(Save, 1))
        {
            game.Do("tap Multiplayer");
            game.Do("opponent join");
            string lobby = Until(game, "left caption", 4f);
            Assert.Contains(Lobby + "\n  left caption: nick \"Test\" | numericRank \"20\" | symbolicRank \">>\"\n  left status: waiting \"waiting\"", lobby);
            Assert.Contains("Players:2", game.Log.ToString());

            Assert.Matches("== InGame ==\n  textScore \"[12]\"", Until(game, "== InGame ==", 12f));
            Assert.Equal(new[] { 1, 2 }, Riders(game).Cast<int>().OrderBy(id => id));
            // The manager (this phone, peer 1) built the track and sent its bytes through the relay; the opponent's
            // copy reads back, with the game's own decoding, as the same platforms and worlds, the finish last.
            var track = (IList)Get(Instance(game, "InfiniteRunner.InfiniteGenerator.InfiniteObjectGenerator"), "sync_TrackList");
            var bytes = (byte[])Get(null, "Track", game.Type("GameSparks.RT.StandInOpponent"));
            var decoded = (int[])game.Type("MathHelper").GetMethod("GetIntArrayFromByteArray").Invoke(null, new object[] { bytes });
            Assert.Equal(66, decoded.Length);
            Assert.Equal(track.Cast<int>(), decoded);
            Assert.Equal(0, decoded[64]);

            game.Do("opponent leave");
            game.Do("wait 0.5");
            Assert.Contains("GSM| Player 2 Disconnected", game.Log.ToString());
            Assert.Equal(new[] { 1 }, Riders(game).Cast<int>());
            Assert.Contains("== InGame ==\n  textScore \"1\"", game.Do("screen"));
            // Its rider had a power-up manager too; this rider's keeps running the power-ups.
            Assert.Same(Instance(game, "InfiniteRunner.Player.PlayerController"), Get(Instance(game, "InfiniteRunner.Player.PowerUpManager"), "thisPlayer"));
        }
    }

    // The online lanes' rules allow none past 600 m: the manager's track ends there with the finish (the error
    // screen flashes up), and the race starts on it.
    [Fact]
    public void ATrackWithNoLaneLeftToDrawEndsWithTheFinishThere()
    {
        using (var game = Start(Save, 1))
        {
            foreach (dynamic rules in OnlineLaneRules(game)) rules.maxDistance = 600f;
            game.Do("tap Multiplayer");
            var start = System.Threading.Tasks.Task.Run(() => Until(game, "== InGame ==", 8f));
            Assert.True(start.Wait(TimeSpan.FromSeconds(10)), "the track is still being built");
            var track = ((IList)Get(Instance(game, "InfiniteRunner.InfiniteGenerator.InfiniteObjectGenerator"), "sync_TrackList")).Cast<int>().ToList();
            Assert.Equal(12, track.Count);
            Assert.Equal(0, track[10]);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(game.Log.ToString(), "Unable to spawn platform"));
        }
    }

    // The race's pieces are copies, destroyed when the race is left: a moving obstacle and its sound leave the game's
    // pause, death and revive events with them (left there, the next pause would reach a destroyed sound).
    [Fact]
    public void ARaceLeftTakesItsDestroyedPiecesOffTheGamesEvents()
    {
        using (var game = Start(Save, 1))
        {
            // Past the start only the snow groomer's lane is drawn: it comes at the rider with its sound.
            foreach (dynamic rules in OnlineLaneRules(game))
                if (rules.name != "Lane_SnowGroomer") rules.maxDistance = 0f;
            game.Do("tap Multiplayer");
            Until(game, "== InGame ==", 8f);
            game.Do("wait 3");
            game.Do("tap Pause");
            game.Do("tap MainMenuFromGame");
            Until(game, "== MainMenu ==", 4f);
            object manager = Instance(game, "InfiniteRunner.Game.GameManager");
            foreach (string e in new[] { "OnPauseGame", "OnPlayerDeath", "OnPlayerRevive" })
                Assert.All(((Delegate)Get(manager, e))?.GetInvocationList() ?? new Delegate[0],
                    d => Assert.False((dynamic)d.Target == null, e + ": " + d.Method.DeclaringType.Name));
        }
    }

    [Fact]
    public void BackFromTheLobbyLeavesTheSession()
    {
        using (var game = Start(Save, 1))
        {
            game.Do("tap Multiplayer");
            game.Do("opponent join");
            Until(game, "left caption", 4f);
            Assert.True(Connected(game));
            game.Do("tap BackFromLobby");
            game.Do("wait 0.5");
            Assert.StartsWith("== MainMenu ==", game.Do("screen"));
            Assert.False(Connected(game));
            // The opponent's start would have started the race in a session still joined.
            game.Do("wait 3");
            string screen = game.Do("screen");
            Assert.StartsWith("== MainMenu ==", screen);
            Assert.DoesNotContain("Countdown", screen);

            // Left before a match is found: neither the match found afterwards nor a later one is joined, and a run
            // starts as offline (its score the distance, not a rank).
            game.Do("tap Multiplayer");
            game.Do("tap BackFromLobby");
            game.Do("wait 16");
            Assert.StartsWith("== MainMenu ==", game.Do("screen"));
            Assert.False(Connected(game));
            game.Do("tap StartGame");
            game.Do("wait 10");
            Assert.Matches("^== InGame ==\n  textScore \"\\d{2,}\"", game.Do("screen"));
        }
    }

    // The one long test: a whole race against the opponent's rider (it does not ride itself, so this phone shows
    // it where its own simulation puts it), to the finish line, the podium and back. Nobody steers: online a hit
    // only slows a rider, and the online track has no pit or river, so any track can be finished; the game's debug
    // switch for the highest speed keeps the race short.
    [Fact]
    public void ARaceAgainstTheOpponentEndsOnThePodium()
    {
        using (var game = Start(Save, null))
        {
            game.SetStatic("_Cn", "debug_useMaxSpeed", true);
            game.Do("tap Multiplayer");
            game.Do("opponent join");
            string race = Until(game, "== InGame ==", 12f);
            Assert.Matches("textScore \"[12]\"", race);

            string podium = Until(game, "== Podium ==", 200f);
            Assert.Matches(@"my finalTime \d+\.\d+", game.Log.ToString());
            Assert.Matches("completionTime \"0h \\d+m \\d+s\"", podium);
            // Finishers by time: this rider first; the opponent's, not finished, gets no place.
            var places = (Array)Get(Instance(game, "InfiniteRunner.Game.GUI.Podium.PodiumManagerUI"), "players");
            Assert.StartsWith("Joey_Shop", Get(Get(Get(places.GetValue(0), "model"), "podiumChar"), "name").ToString());
            Assert.Null(Get(Get(places.GetValue(1), "model"), "podiumChar"));

            game.Do("tap BackFromPodium");
            Assert.StartsWith("== MainMenu ==", game.Do("screen"));
            Assert.False(Connected(game));
        }
    }
}
