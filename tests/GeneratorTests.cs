using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using InfiniteRunner.InfiniteGenerator;
using Xunit;

// The track generator's rules: the chain of platforms and scenes the history keeps through a
// ride, a revive and a replay; what the manager may draw; section choice; values by distance; the
// multiplayer track's int/byte conversions. The live pieces are read from the session's own objects.
public class GeneratorTests : GameTest
{
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    // The live generator state of a started game, with the tutorial track switched off.
    sealed class Track
    {
        public readonly GameSession Game;
        public readonly dynamic History, Generator, Manager, Player;
        readonly Type box;
        // Every piece seen in a chain, with where its far end was when last seen; the platforms in the
        // order they were placed, and their length.
        public readonly Dictionary<object, float> Seen = new Dictionary<object, float>(ReferenceEqualityComparer.Instance);
        public readonly List<object> Placed = new List<object>();
        public float PlacedLength;

        public Track(GameSession game)
        {
            Game = game;
            foreach (string a in new[] { "tap ShowMenu", "tap OpenSettings", "tap OnTutorialChange", "tap GoBackSettings" }) game.Do(a);
            History = Instance("InfiniteRunner.InfiniteGenerator.InfiniteObjectHistory");
            Generator = Instance("InfiniteRunner.InfiniteGenerator.InfiniteObjectGenerator");
            Manager = Instance("InfiniteRunner.InfiniteGenerator.InfiniteObjectManager_Singleplayer");
            Player = Instance("InfiniteRunner.Player.PlayerController");
            box = game.Type("UnityEngine.BoxCollider");
        }

        public dynamic Instance(string type)
        {
            return Game.Type(type).GetField("instance", Any).GetValue(null);
        }

        public List<object> Chain(bool scenes)
        {
            return ((IEnumerable)Call(History, "GetChain", scenes)).Cast<object>().ToList();
        }

        // The registered lanes (platforms) or worlds (scenes), in object-index order.
        public List<object> Registered(bool scenes)
        {
            return ((IEnumerable)Get(Manager, scenes ? "allScenes" : "allPlatforms")).Cast<object>().ToList();
        }

        public dynamic Lane(string name)
        {
            return Registered(false).Single(p => ((dynamic)p).name == "Lane_" + name);
        }

        public float Length(dynamic platform) { return (float)platform.GetComponent(box).size.z; }
        public float PlayerZ { get { return (float)Player.transform.position.z; } }

        // Lets the game run, checking the chain every action; stops early once the rider crashed.
        public bool Ride(float seconds)
        {
            for (float t = 0f; t < seconds; t += 0.25f)
            {
                Game.Do("wait 0.25");
                CheckChain();
                string screen = Game.Do("screen");
                if (screen.Contains("== BuySkipasses ==") || screen.Contains("== Revive ==")) return true;
            }
            return false;
        }

        // One unbroken line of distinct, active platforms, far end to near end, each with its scene at
        // its place and stretch; the rider's is the newest whose near end it passed; a piece that left
        // the line was behind the rider and is put away; the history's distance per kind is the length
        // of all it placed.
        public void CheckChain()
        {
            List<object> platforms = Chain(false), scenes = Chain(true);
            Assert.Equal(platforms.Count, scenes.Count);
            Assert.Equal(platforms.Count, platforms.Distinct(ReferenceEqualityComparer.Instance).Count());
            for (int i = 0; i < platforms.Count; i++)
            {
                dynamic p = platforms[i], s = scenes[i];
                Assert.True(p.gameObject.activeSelf && s.gameObject.activeSelf, (string)p.name);
                Assert.Equal((float)p.transform.position.z, (float)s.transform.position.z, 3);
                Assert.Equal((float)p.childTransform.localScale.z, (float)s.childTransform.localScale.z, 4);
                Assert.Equal((float)p.childTransform.localScale.z * 90f, Length(p), 3);
                if (i > 0)
                {
                    dynamic q = platforms[i - 1];
                    Assert.Equal((float)q.transform.position.z + Length(q) / 2f, (float)p.transform.position.z - Length(p) / 2f, 2);
                }
                if (!Seen.ContainsKey(p))
                {
                    Placed.Add(p);
                    PlacedLength += Length(p);
                }
                Seen[p] = (float)p.transform.position.z + Length(p) / 2f;
                Seen[s] = Seen[p];
            }
            Assert.Same(platforms.Last(p => (float)((dynamic)p).transform.position.z - Length(p) / 2f <= PlayerZ),
                History.GetCurrentPlayerPlatform());
            foreach (KeyValuePair<object, float> left in Seen.Where(x => !platforms.Contains(x.Key) && !scenes.Contains(x.Key)))
            {
                Assert.True(left.Value < PlayerZ, "taken back ahead of the rider");
                AssertPutAway(left.Key);
            }
            Assert.Equal(PlacedLength, (float)History.GetTotalDistance(false), 2);
            Assert.Equal(PlacedLength, (float)History.GetTotalDistance(true), 2);
        }

        // Startup pieces are destroyed; pooled ones are switched off and back under their holder.
        public void AssertPutAway(object piece)
        {
            if (Gone(piece)) return;
            dynamic p = piece;
            Assert.False((bool)p.gameObject.activeSelf, (string)p.name);
            Assert.Equal(Registered(false).Contains(piece) ? "Platforms" : "Scenes", (string)p.transform.parent.name);
        }
    }

    static bool Gone(dynamic unityObject)
    {
        return unityObject == null;
    }

    static object Get(object target, string field)
    {
        return target.GetType().GetField(field, Any).GetValue(target);
    }

    static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, Any).Invoke(target, args);
    }

    [Fact]
    public void TheChainStaysOneLineThroughARideARevivedCrashAndAReplay()
    {
        using (var game = new GameSession(Save, "--seed", "1"))
        {
            var track = new Track(game);
            game.Do("tap StartGame");
            Assert.True(track.Ride(30f), "the rider never crashed");
            Assert.True(track.Seen.Count >= 14, "too few pieces placed: " + track.Seen.Count);
            Assert.Contains(track.Seen.Keys, p => Gone(p) || !((dynamic)p).gameObject.activeSelf);

            // Crashed: the free revive (a watched video's) puts the rider on a respawn point of the platform
            // it was on, moving the whole line with it.
            dynamic platform = track.History.GetCurrentPlayerPlatform();
            float stretch = 1f + (float)track.Player.GetCurrentSpeedMultiplier0to1() * 0.4f;
            track.Instance("InfiniteRunner.Game.GameManager").ReviveFree(false);
            float after = (float)platform.transform.position.z;
            dynamic rider = track.Player.transform.position;
            Assert.Contains(((IEnumerable)platform.respawnPoints).Cast<dynamic>(), r =>
                Math.Abs(after + (float)r.z * stretch - (float)rider.z) < 0.2f && (float)r.x == (float)rider.x);
            track.CheckChain();
            Assert.False(track.Ride(1f));
            Assert.Contains("== InGame ==", game.Do("screen"));

            // Replay from the pause screen: the history starts again from a fresh startup track and every
            // piece of the last run is put away; the new run's line grows from the new start.
            game.Do("tap Pause");
            game.Do("tap Restart");
            List<object> platforms = track.Chain(false);
            Assert.Equal(new[] { "Lane_Start", "Lane_Start2" }, platforms.Select(p => (string)((dynamic)p).name));
            Assert.Equal(new[] { 0f, 90f }, platforms.Select(p => (float)((dynamic)p).transform.position.z));
            Assert.Equal(180f, (float)track.History.GetTotalDistance(false));
            foreach (object piece in track.Seen.Keys) track.AssertPutAway(piece);
            track.Seen.Clear();
            track.Placed.Clear();
            track.PlacedLength = 0f;
            Assert.False(track.Ride(6.5f));
            Assert.True(track.Chain(false).Count > 2, "nothing placed after the replay");
        }
    }

    [Fact]
    public void TheManagerDrawsOnlyPiecesAllowedHereAndALinkedSceneWithItsPlatform()
    {
        using (var game = new GameSession(Save, "--seed", "1"))
        {
            var track = new Track(game);
            game.Do("tap StartGame");
            track.Ride(5.5f);
            float distance = (float)track.History.GetTotalDistance(false);
            List<object> onTrack = track.Chain(false).Concat(track.Chain(true)).ToList();
            Assert.True(track.Registered(false).Count(onTrack.Contains) >= 2, "no drawn lane on the track yet");

            // A window closed behind, one not yet open, one exactly at its edges; another section; a
            // section-start platform.
            track.Lane("Meadow").GetComponent(game.Type("InfiniteRunner.InfiniteGenerator.AppearanceRules")).maxDistance = distance - 1f;
            track.Lane("Kicker").GetComponent(game.Type("InfiniteRunner.InfiniteGenerator.AppearanceRules")).minDistance = distance + 1f;
            dynamic rails = track.Lane("Rails").GetComponent(game.Type("InfiniteRunner.InfiniteGenerator.AppearanceRules"));
            rails.minDistance = distance;
            rails.maxDistance = distance;
            dynamic poles = track.Lane("Poles"), gondolas = track.Lane("Gondolas");
            poles.sections.Add(1);
            gondolas.sections.Add(1);
            gondolas.sectionStart = true;
            poles.Init();
            gondolas.Init();

            Type dataType = game.Type("InfiniteRunner.InfiniteGenerator.ObjectSpawnData");
            Func<bool, int, bool, HashSet<string>> draw = (scenes, section, sectionStart) =>
            {
                object data = Activator.CreateInstance(dataType);
                dataType.GetField("section").SetValue(data, section);
                dataType.GetField("sectionStart").SetValue(data, sectionStart);
                object kind = Enum.Parse(game.Type("InfiniteRunner.InfiniteObjects.ObjectType"), scenes ? "Scene" : "Platform");
                var names = new HashSet<string>();
                for (int i = 0; i < 300; i++)
                {
                    int index = (int)track.Manager.GetNextObjectIndex((dynamic)kind, (dynamic)data);
                    names.Add(index < 0 ? "none" : (string)((dynamic)track.Registered(scenes)[index]).name);
                }
                return names;
            };
            Func<bool, string[], IEnumerable<string>> free = (scenes, refused) => track.Registered(scenes)
                .Where(p => !onTrack.Contains(p)).Select(p => (string)((dynamic)p).name).Except(refused).OrderBy(n => n);

            Assert.Equal(free(false, new[] { "Lane_Meadow", "Lane_Kicker", "Lane_Poles", "Lane_Gondolas" }), draw(false, 0, false).OrderBy(n => n));
            Assert.Equal(new[] { "Lane_Gondolas" }, draw(false, 1, true));
            Assert.Equal(new[] { "none" }, draw(false, 2, true));
            // The fun park is made for the halfpipe: never drawn behind another platform...
            Assert.Equal(free(true, new[] { "World_Funpark" }), draw(true, 0, false).OrderBy(n => n));

            // ...and always placed with it, after which the halfpipe takes no other scene.
            int halfpipe = track.Registered(false).IndexOf(track.Lane("Halfpipe"));
            dynamic top = track.Generator.BuildPlatform(track.History.GetTopInfiniteObject(false), false, halfpipe, -1);
            Assert.Equal("Lane_Halfpipe", (string)top.name);
            dynamic scene = track.History.GetTopInfiniteObject(true);
            Assert.Equal("World_Funpark", (string)scene.name);
            Assert.Equal((float)top.transform.position.z, (float)scene.transform.position.z);
            Assert.Equal(new[] { "none" }, draw(true, 0, false));
            track.CheckChain();
        }
    }

    [Fact]
    public void SectionsChangeByDistanceWithEndAndStartPlatformsBetween()
    {
        using (var game = new GameSession(Save, "--seed", "1"))
        {
            var track = new Track(game);
            dynamic selection = track.Generator.sectionSelection;
            selection.sectionSelectionType = (dynamic)Enum.Parse(game.Type("InfiniteRunner.InfiniteGenerator.SectionSelectionType"), "Linear");
            selection.sections = new List<int> { 0, 1 };
            selection.sectionLength = 150f;
            dynamic gondolas = track.Lane("Gondolas"), poles = track.Lane("Poles");
            gondolas.sectionEnd = true;
            gondolas.sections.Add(0);
            poles.sectionStart = true;
            poles.sections.Add(1);
            gondolas.Init();
            poles.Init();

            // The run starts in the startup track's section 0 at 180; after two lanes, at 360, section 1
            // is due: that platform ends section 0, the next one starts section 1 and announces it.
            game.Do("tap StartGame");
            Assert.False(track.Ride(9.75f), "crashed");
            Assert.Equal(new[] { "Lane_Gondolas", "Lane_Poles" }, track.Placed.Skip(4).Select(p => (string)((dynamic)p).name));
            Assert.Equal(1, (int)track.History.GetPreviousSection());
            Assert.True(track.History.HasSpawnedSectionStart() && !track.History.HasSpawnedSectionEnd());
            Assert.Equal(1f, (float)Get(track.Instance("InfiniteRunner.Game.GameManager"), "newSectionValue"));

            // The other choices: a loop uses every section once before one comes again; a random draw
            // never stays and never takes a section of weight 0; None stays.
            Func<string, List<float>, int[]> sections = (type, weights) =>
            {
                selection.sectionSelectionType = (dynamic)Enum.Parse(game.Type("InfiniteRunner.InfiniteGenerator.SectionSelectionType"), type);
                selection.sections = new List<int> { 0, 1, 2, 3 };
                selection.probabilities = weights;
                selection.SetActiveSectionsManually(2);
                selection.GetSection(0f);
                Assert.Equal(2, (int)selection.GetSection(149.9f));
                return Enumerable.Range(1, 12).Select(i => (int)selection.GetSection(i * 150f)).ToArray();
            };
            int[] loop = sections("ProbabilityLoop", new List<float>());
            for (int i = 0; i < loop.Length; i += 3)
                Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { i == 0 ? 2 : loop[i - 1], loop[i], loop[i + 1], loop[i + 2] }.OrderBy(s => s));
            int[] random = sections("ProbabilityRandom", new List<float> { 1f, 0f, 1f, 1f });
            Assert.DoesNotContain(1, random);
            Assert.All(random.Zip(random.Prepend(2)), pair => Assert.NotEqual(pair.First, pair.Second));
            Assert.All(sections("None", new List<float>()), s => Assert.Equal(2, s));
        }
    }

    [Fact]
    public void ValuesGoLinearlyThroughEachDistanceBandAndHoldInTheOpenEndedOne()
    {
        // The rider's forward speeds as the build gives them, listed out of order; a revive early in a
        // run can take the distance below 0; the list is read again from the start of a run.
        var speeds = new DistanceValueList();
        speeds.values.Add(new DistanceValue(12000f, 30f, -1f, 30f, false));
        speeds.values.Add(new DistanceValue(0f, 15f, 5000f, 24f, true));
        speeds.values.Add(new DistanceValue(5000f, 24f, 12000f, 30f, true));
        speeds.Init();
        float min, max;
        speeds.GetMinMaxValue(out min, out max);
        Assert.Equal(new[] { 15f, 30f }, new[] { min, max });
        Assert.Equal(new[] { 15f, 15f, 19.5f, 24f, 27f, 30f, 30f, 19.5f },
            new[] { -5f, 0f, 2500f, 5000f, 8500f, 12000f, 1e6f, 2500f }.Select(speeds.GetValue));
    }
}
