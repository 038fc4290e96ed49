using System;
using System.Globalization;
using System.IO;
using System.Text;
using GameSparks.Core;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    // One run of the game on one phone: the options, the build's scenes, and the player's actions, one a
    // line. Program drives it from standard input; the tests drive it the same way, in process.
    public sealed class Session
    {
        public const string Usage =
            "options: --save DIR (save folder, default ./save) --device ID --play ACCOUNT --seed N --version V --development\n" +
            "actions: tap NAME | type FIELD TEXT | swipe left|right|up|down | hold SECONDS | wait SECONDS\n" +
            "         back | background | foreground | offline | online | screen | quit | opponent join|leave";

        // Each action lets this much game time pass, so taps in a row are not debounced as one.
        const float ActionSeconds = 0.25f;
        // The longest the loading screen is given to load the game.
        const float LoadingSeconds = 60f;
        static readonly Vector2 ScreenCenter = new Vector2(540f, 960f);

        sealed class Refused : Exception { public Refused(string message) : base(message) { } }

        readonly StringBuilder printed = new StringBuilder();
        readonly TextWriter log;
        bool background;

        public bool Ended { get; private set; }

        // log: where Debug.Log goes (null: standard error).
        public Session(string[] args, TextWriter log)
        {
            string save = "save";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--development") { MainScene.Development = true; continue; }
                string value = i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
                switch (args[i - 1])
                {
                    case "--save": save = value; break;
                    case "--device": Engine.DeviceId = value; break;
                    case "--play": PlayGamesPlatform.DeviceAccount = value; break;
                    case "--seed": UnityEngine.Random.InitState(int.Parse(value, CultureInfo.InvariantCulture)); break;
                    case "--version": Engine.Version = value; break;
                    default: throw new ArgumentException("unknown option " + args[i - 1]);
                }
            }
            this.log = log ?? Console.Error;
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Engine.Print = s => printed.AppendLine(s);
            if (log != null) Engine.Log = (type, message) => log.WriteLine(type == LogType.Log ? message : type + ": " + message);
            // This device's PlayerPrefs in DIR/<device id>/; the server's store in DIR, where every device finds it.
            GSServer.StoreFolder = Path.GetFullPath(save);
            Engine.PersistentDataPath = Path.Combine(GSServer.StoreFolder, Engine.DeviceId);

            // The project's layers, before any game code reads them (_Cn's static fields do).
            TrackKit.DefineLayers();

            // The build's scene list is the Level enum order.
            foreach (Level level in Enum.GetValues(typeof(Level)))
                Engine.RegisterScene((int)level, level.ToString(),
                    level == Level.LoadingScreen ? LoadingScreen.Build
                    : level == Level.MainScene ? MainScene.Build
                    : level.ToString().Contains("Lanes") ? Track.BuildLanes
                    : (Action<Scene>)Track.BuildWorlds);
        }

        // Loads scene 0; its loading screen loads the rest, signs in and unloads itself.
        public string Start()
        {
            SceneManager.LoadScene((int)Level.LoadingScreen);
            int frames = (int)(LoadingSeconds / Engine.FrameTime);
            do Engine.Step();
            while (--frames > 0 && SceneManager.GetSceneByName(Level.LoadingScreen.ToString()).IsValid());
            if (frames == 0) log.WriteLine("host: the loading screen did not finish in " + LoadingSeconds + " s");
            Run(1f);
            return Take();
        }

        // One action; returns what the game printed meanwhile (and the screen, or an error line).
        public string Do(string line)
        {
            string[] words = (line ?? "quit").Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                switch (words.Length == 0 ? "" : words[0])
                {
                    case "": return "";
                    case "screen": printed.Append(Screen.Print()); return Take();
                    case "wait": Run(Seconds(rest)); return Take();
                    case "quit": Engine.ApplicationQuit(); Ended = true; return Take();
                    case "background": background = true; Engine.ApplicationPause(true); return Take();
                    case "foreground": background = false; Engine.ApplicationPause(false); break;
                    case "offline": Engine.Reachability = NetworkReachability.NotReachable; break;
                    case "online": Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
                    // Another phone looking for the same multiplayer race, and leaving it (stubs/GameSparks/Opponent.cs).
                    case "opponent": Opponent(rest); break;
                    // The phone's back button: it closes a video ad before its end (the game has no back handling).
                    case "back": if (!background && RewardBasedVideoAd.Instance.IsShowing) RewardBasedVideoAd.Instance.Close(); break;
                    case "tap": Play(() => Tap(rest)); break;
                    case "type": Play(() => Type(rest)); break;
                    case "swipe": Play(() => Swipe(rest)); break;
                    case "hold": Play(() => Hold(Seconds(rest))); break;
                    default: throw new Refused("unknown action '" + words[0] + "' (tap, type, swipe, hold, wait, back, background, foreground, offline, online, screen, quit, opponent)");
                }
                Run(ActionSeconds);
            }
            catch (Refused e) { printed.Append("error: ").AppendLine(e.Message); }
            return Take();
        }

        string Take()
        {
            string s = printed.ToString();
            printed.Clear();
            return s;
        }

        // While the app is in the background the phone runs none of it.
        void Run(float seconds)
        {
            if (!background) Engine.Run(seconds);
        }

        static float Seconds(string text)
        {
            float s;
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out s) || s < 0f)
                throw new Refused("'" + text + "' is not a number of seconds");
            return s;
        }

        static void Opponent(string what)
        {
            if (what == "join" && !GameSparks.RT.StandInOpponent.Join()) throw new Refused("no race for the opponent to join (nobody is looking for one, or it is in one)");
            if (what == "leave" && !GameSparks.RT.StandInOpponent.Leave()) throw new Refused("the opponent is in no race");
            if (what != "join" && what != "leave") throw new Refused("opponent join or opponent leave");
        }

        void Play(Action touch)
        {
            if (background) throw new Refused("the game is in the background");
            if (RewardBasedVideoAd.Instance.IsShowing) throw new Refused("a video ad fills the screen (back closes it)");
            touch();
        }

        // What Unity's EventSystem does for a tap: the widget's own reaction; a listener's exception is logged.
        static void Tap(string name)
        {
            Selectable s = Find<Selectable>(name, x => x is Button || x is Toggle || x is Switch);
            try
            {
                if (s is Button) ((Button)s).onClick.Invoke();
                else if (s is Toggle) ((Toggle)s).isOn = !((Toggle)s).isOn;
                else ((Switch)s).isOn = !((Switch)s).isOn;
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Typing replaces the text one character at a time; each change raises the field's event.
        static void Type(string rest)
        {
            string[] parts = rest.Split(new[] { ' ' }, 2);
            InputField field = Find<InputField>(parts[0], x => true);
            try
            {
                field.text = "";
                foreach (char c in parts.Length > 1 ? parts[1] : "") field.text += c;
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        static T Find<T>(string name, Func<T, bool> kind) where T : Selectable
        {
            foreach (GameObject go in Screen.VisibleObjects())
            {
                T s = go.name == name ? go.GetComponent<T>() : null;
                if (s != null && kind(s) && Screen.Usable(s)) return s;
            }
            throw new Refused("nothing named '" + name + "' to " + (typeof(T) == typeof(InputField) ? "type into" : "tap") + " on the screen");
        }

        // A finger drawn 600 px across the middle of the screen over a few frames.
        static void Swipe(string direction)
        {
            Vector2 d = direction == "left" ? new Vector2(-1f, 0f) : direction == "right" ? new Vector2(1f, 0f)
                : direction == "up" ? new Vector2(0f, 1f) : direction == "down" ? new Vector2(0f, -1f)
                : throw new Refused("swipe left, right, up or down");
            Vector2 from = ScreenCenter - d * 300f;
            Engine.Touch(0, TouchPhase.Began, from);
            for (int i = 1; i <= 3; i++) Engine.Touch(0, TouchPhase.Moved, from + d * (200f * i));
            Engine.Touch(0, TouchPhase.Ended, from + d * 600f);
        }

        void Hold(float seconds)
        {
            Engine.Touch(0, TouchPhase.Began, ScreenCenter);
            Run(seconds);
            Engine.Touch(0, TouchPhase.Ended, ScreenCenter);
        }
    }
}
