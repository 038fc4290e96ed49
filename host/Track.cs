using System;
using System.Collections.Generic;
using InfiniteRunner.Game;
using InfiniteRunner.InfiniteGenerator;
using InfiniteRunner.InfiniteObjects;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Host.TrackKit;

namespace Host
{
    // The gameplay content of the build: the lanes and worlds scenes, the prefabs the scripts
    // instantiate, and the main scene's gameplay objects.
    public static class Track
    {
        // How far ahead platforms are placed (the newest platform's centre within 300) and how far
        // behind the rider a piece is taken back (its far end 20 past). About six platforms are out at
        // once; the lanes scene holds 17, the worlds scene 10.
        const float HorizonAhead = 300f;
        const float RemoveBehind = 20f;

        // Adds the main scene's gameplay objects (characters, boards, generator, history, managers,
        // coin pool, static data, _App, _Assets) and points the GameManager's startup and tutorial
        // fields at their prefabs.
        public static void AddToMainScene(GameManager gameManager)
        {
            TrackPrefabs.Build();

            // Where the track's pieces live while the run uses them; the generator switches the
            // chosen content holder on when it starts.
            GameObject prd = new GameObject("InfiniteObjects_PRD");
            Transform platformParent = Node("Platforms", prd.transform, Vector3.zero).transform;
            Transform sceneParent = Node("Scenes", prd.transform, Vector3.zero).transform;
            prd.SetActive(false);
            GameObject debug = new GameObject("InfiniteObjects_DEBUG");
            debug.SetActive(false);

            // The generator wakes before the managers, which register with it when enabled.
            GameObject generatorObject = new GameObject("InfiniteObjectGenerator");
            generatorObject.AddComponent<InfiniteObjectHistory>();
            InfiniteObjectGenerator generator = generatorObject.AddComponent<InfiniteObjectGenerator>();
            generator.contentLevel = LevelChoice.A_LoadingLanes_PRD;
            generator.infObjects_PRD = prd;
            generator.infObjects_DEBUG = debug;
            generator.sqrHorizonWorlds = HorizonAhead * HorizonAhead;
            generator.removeHorizon = RemoveBehind;
            generator.spawnFullLength = false;

            // One section for the whole track: the pieces list no sections, so every piece fits.
            GameObject single = new GameObject("InfiniteObjectManager_Singleplayer");
            SingleSection(single);
            InfiniteObjectManager_Singleplayer singleManager = single.AddComponent<InfiniteObjectManager_Singleplayer>();
            singleManager.platformParent = platformParent;
            singleManager.sceneParent = sceneParent;

            // Online races draw clones from prefab arrays; the first platform is the finish line. Lanes
            // with a pit or river are left out: online a fall ends no run and nothing revives the rider.
            GameObject multi = new GameObject("InfiniteObjectManager_Multiplayer");
            multi.SetActive(false);
            SingleSection(multi);
            InfiniteObjectManager_Multiplayer multiManager = multi.AddComponent<InfiniteObjectManager_Multiplayer>();
            multiManager.platformParent = platformParent;
            multiManager.sceneParent = sceneParent;
            var platforms = new List<PlatformObject> { PrefabOf("Finish", TrackPieces.FinishLine) };
            foreach (Func<PlatformObject> lane in TrackPieces.Lanes)
            {
                PlatformObject platform = PrefabOf("Lane", lane);
                if (!Array.Exists(platform.GetComponentsInChildren<ObstacleObject>(true), o => o.gameOverType == GameOverType.Pit)) platforms.Add(platform);
            }
            var scenes = new List<SceneObject>();
            foreach (Func<SceneObject> world in TrackPieces.Worlds) scenes.Add(PrefabOf("World", world));
            multiManager.platforms = platforms.ToArray();
            multiManager.scenes = scenes.ToArray();

            GameObject poolObject = new GameObject("CoinPool");
            CoinPool pool = poolObject.AddComponent<CoinPool>();
            foreach (KeyValuePair<CoinPoolType, GameObject> group in TrackPrefabs.CoinGroups)
            {
                Set(pool, PoolField(group.Key), group.Value);
            }

            StaticData staticData = new GameObject("StaticData").AddComponent<StaticData>();
            staticData.powerUpPrefabs = TrackPrefabs.PowerUps;
            staticData.chaseObjectPrefab = TrackPrefabs.ChaseObject;

            Characters characters = new GameObject("Characters").AddComponent<Characters>();
            characters.simpleIAPIDPrefix = "CHARACTER_";
            characters.playerContainer = TrackPrefabs.PlayerContainer;
            characters.shopContainer = TrackPrefabs.MenuContainer;
            Set(characters, "chars", TrackPrefabs.CharacterList);

            Boards boards = new GameObject("Boards").AddComponent<Boards>();
            boards.simpleIAPIDPrefix = "BOARD_";
            Set(boards, "boards", TrackPrefabs.BoardList);

            _App app = new GameObject("_App").AddComponent<_App>();
            app.singleplayerContent = single;
            app.multiplayerContent = multi;

            _Assets assets = new GameObject("_Assets").AddComponent<_Assets>();
            assets.shopAnimator = TrackPrefabs.ShopAnimator;
            assets.cheerAnimator = TrackPrefabs.CheerAnimator;
            assets.materialGlass = TrackPrefabs.Glass;

            gameManager.startupObject = TrackPieces.Startup().GetComponent<InfiniteObjectPersistence>();
            gameManager.tutorialObject = TrackPieces.Tutorial().GetComponent<InfiniteObjectPersistence>();
        }

        // The lanes scene: the platform pieces the single-player manager takes over. Their content
        // waits switched off until the generator places them.
        public static void BuildLanes(Scene scene)
        {
            laneOrder.Clear();
            foreach (Func<PlatformObject> lane in TrackPieces.Lanes)
            {
                PlatformObject platform = lane();
                platform.transform.GetChild(0).gameObject.SetActive(false);
                laneOrder.Add(platform.name);
            }
        }

        // The lanes in the order the manager registers them (their object indexes).
        static readonly List<string> laneOrder = new List<string>();

        // The worlds scene: the scene pieces around the platforms, switched off until placed.
        public static void BuildWorlds(Scene scene)
        {
            foreach (Func<SceneObject> world in TrackPieces.Worlds)
            {
                SceneObject piece = world();
                // The fun park is made for the halfpipe: it comes with that platform, and only with it.
                int halfpipe = laneOrder.IndexOf("Lane_Halfpipe");
                if (piece.name == "World_Funpark" && halfpipe >= 0)
                {
                    piece.GetComponent<SceneAppearanceRules>().linkedPlatforms = new List<int> { halfpipe };
                }
                piece.gameObject.SetActive(false);
            }
        }

        static void SingleSection(GameObject go)
        {
            SectionSelection selection = go.AddComponent<SectionSelection>();
            selection.sectionSelectionType = SectionSelectionType.None;
            selection.sections = new List<int> { 0 };
        }

        static T PrefabOf<T>(string kind, Func<T> build) where T : Component
        {
            // The piece hangs below a holder asset, so the prefab is normalised as a whole; the
            // manager clones the piece itself.
            T made = null;
            Engine.Prefab(kind, holder =>
            {
                made = build();
                made.transform.SetParent(holder.transform, false);
                made.transform.GetChild(0).gameObject.SetActive(false);
            });
            return made;
        }

        // The pool's field for a type: the type's name with a small first letter (XShort: xshort).
        static string PoolField(CoinPoolType type)
        {
            if (type == CoinPoolType.XShort) return "xshort";
            string name = type.ToString();
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
