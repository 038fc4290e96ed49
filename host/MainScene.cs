using AC.TimeOfDaySystemFree;
using InfiniteRunner.Game;
using InfiniteRunner.Game.GUI;
using InfiniteRunner.Game.GUI.CharOverlay;
using InfiniteRunner.Player;
using InfiniteRunner.World;
using SIS;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using VacuumShaders.CurvedWorld;

namespace Host
{
    // Scene 1: every manager and singleton the game's code expects, the cameras, the interface (Menus,
    // GameScreens, Shop) and, from Track, the gameplay objects.
    static partial class MainScene
    {
        public static void Build(Scene scene)
        {
            // Managers first: what the interface wakes with reads them. The achievements list is loaded in
            // AchievementManager.Start, and the GameManager's and DataManager's Start read it.
            Manager<AchievementManager>();
            GameManager gameManager = Manager<GameManager>();
            Manager<DataManager>();
            Manager<StatisticManager>();
            Manager<InputController>();
            Manager<ConnectionManager>();
            Manager<AdsManager>();
            Manager<GameSparksClient>();
            Manager<MyIAPListener>();
            Audio();
            Manager<GameSparksManager>().gameObject.AddComponent<GameSparksRTUnity>();
            AmbientManager ambient = Manager<AmbientManager>();
            Ui.Set(ambient, "TOD", ambient.gameObject.AddComponent<TimeOfDayManager>());
            Ui.Set(ambient, "intensityAmplitude", 0.5f);
            Ui.Set(ambient, "updateShadersTime", 1);
            Manager<CurvedShader>().gameObject.AddComponent<CurvedWorld_Controller>();
            // SIS: the store, the funds, the shop's message window and the power-up grids, on one object.
            IAPManager store = Manager<IAPManager>();
            store.gameObject.AddComponent<DBManager>();
            ShopManager shopManager = store.gameObject.AddComponent<ShopManager>();
            ShopBaseItems shopItems = store.gameObject.AddComponent<ShopBaseItems>();
            Manager<EventSystem>();

            Camera main = Cameras();
            Track.AddToMainScene(gameManager);

            var states = new Canvas[(int)GUIState.MaxGUIState];
            Menus(states, out SettingsGameSync gameSync);
            GameScreens(states);
            Shop(states, shopItems);
            OnlineScreens(states, main);
            Settings(gameSync);
            Overlays(shopManager);
            CharacterOverlay();

            // Last, so every canvas has started before its Start hides all but the main menu.
            Manager<GUIStateMachine>().canvases = states;
        }

        static T Manager<T>() where T : Component
        {
            return new GameObject(typeof(T).Name).AddComponent<T>();
        }

        // 13 sources on one object (in-game music, menu music, crowd, ten effects); blank clips.
        static void Audio()
        {
            AudioManager audio = Manager<AudioManager>();
            for (int i = 0; i < 13; i++) audio.gameObject.AddComponent<AudioSource>().playOnAwake = false;
            audio.backgroundMusic = new[] { Ui.Clip("song0", 120f), Ui.Clip("song1", 120f), Ui.Clip("song2", 120f) };
            audio.guiMenuBackgroundMusic = Ui.Clip("menuMusic", 120f);
            audio.backgroundMusicVolume = 0.6f;
            audio.coinEffectsVolume = audio.soundEffectsVolume = audio.crowdMenuVolume = audio.crowdGoVolume = 1f;
            Ui.Fill(audio);
        }

        // The main camera with its snowfall, and the cameras the shop, lobby, podium and overlay switch to.
        static Camera Cameras()
        {
            GameObject go = Ui.Obj("Main Camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, 10.5f, -16f);
            go.transform.rotation = Quaternion.Euler(15f, 0f, 0f);
            Camera main = go.AddComponent<Camera>();
            go.AddComponent<Animator>().runtimeAnimatorController = Ui.Controller("MainCamera");
            go.AddComponent<CameraController>().thisCamera = main;
            Ui.Add<ParticleSystem>(go.transform, "Snowfall_Menu");
            Ui.Add<ParticleSystem>(go.transform, "Snowfall_Ingame", false).gameObject.AddComponent<SnowFall>();
            return main;
        }

        static Camera OffCamera(string name, Vector3 position)
        {
            Camera camera = Ui.Add<Camera>(null, name, false);
            camera.transform.position = position;
            return camera;
        }

        // The 3D character shown over the game-over and new-highscore screens.
        static void CharacterOverlay()
        {
            CharOverlayGUI overlay = Manager<CharOverlayGUI>();
            Ui.Set(overlay, "charOverlayPlayer", OverlayPlayer(overlay.transform, "Player"));
            Ui.Set(overlay, "charOverlayPlatform", OverlayPlayer(overlay.transform, "Platform"));
            Component view = Ui.Add(Ui.Obj("Overlay3D", overlay.transform), "InfiniteRunner.Game.GUI.CharOverlay.CharOverlay3D");
            Ui.Set(view, "charOverlayCamera", OffCamera("OverlayCamera", new Vector3(0f, -50f, -4f)));
            Ui.Set(overlay, "charOverlay3D", view);
            overlay.charPlatform = Engine.Prefab("CharPlatform");
        }

        static CharOverlayPlayer OverlayPlayer(Transform parent, string name)
        {
            CharOverlayPlayer player = Ui.Add<CharOverlayPlayer>(parent, name);
            Ui.Set(player, "model", Ui.Add(Ui.Obj("Model", player.transform), "InfiniteRunner.Game.GUI.CharOverlay.CharOverlayModel"));
            return player;
        }
    }
}
