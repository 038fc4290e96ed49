// Stand-in for the Unity engine's player loop and its settings: not a Unity type. The host (and the
// other stand-ins) drive the game through it. Host-facing members:
//
//   Frames    Engine.Step()                 one frame: input latch, scene loads, posted actions, FrameStarted,
//                                           Start, FixedUpdate + trigger events per fixed step, Update,
//                                           coroutines/Invoke, animators, LateUpdate, audio, WaitForEndOfFrame,
//                                           end-of-frame Destroy and scene unloads.
//             Engine.Run(float seconds)     steps frames until that much unscaled time has passed.
//             Engine.FrameTime              unscaled seconds per frame (default 1/60); scaled by Time.timeScale.
//             Engine.Post(Action)           run once at the start of the next frame.
//             Engine.Post(Action, float realSeconds)  run once at the start of the first frame that much unscaled time later.
//             event Engine.FrameStarted     raised at the start of every frame (after posted actions).
//   Settings  Engine.PersistentDataPath (PlayerPrefs live there),
//             Engine.Version, Engine.DeviceId (SystemInfo.deviceUniqueIdentifier), Engine.DeviceModel,
//             Engine.OperatingSystem, Engine.Reachability (Application.internetReachability),
//             Engine.OpenURL (Application.OpenURL; default prints "OpenURL: <url>" through Engine.Print),
//             Engine.Print (what a player would see; default Console.Out), Engine.Log (Debug.Log*; default
//             standard error), UnityEngine.Random.InitState(seed) for repeatable runs.
//   Scenes    Engine.RegisterScene(int buildIndex, string name, Action<Scene> build): SceneManager.LoadScene(index
//             or name) calls build at the start of the next frame; objects created (or Instantiated without a
//             parent) while it runs belong to that scene, and their Awake/OnEnable run when it returns.
//             Engine.LoadedScenes(): the loaded scenes plus the DontDestroyOnLoad scene (Scene.GetRootGameObjects,
//             then the Transform hierarchy, to print the screen).
//   Prefabs   Engine.Prefab(string name, Action<GameObject> build = null): an asset GameObject (prefab). It and
//             everything created inside build (or parented under it) get no messages, are in no scene and are
//             not found by scene queries; Instantiate makes live clones.
//   Layers    Engine.DefineLayer(int layer, string name) adds to Unity's built-in layers for LayerMask.NameToLayer.
//             Tags are free strings (default "Untagged"); Camera.main is the first enabled camera tagged "MainCamera".
//   Input     Engine.Touch(int fingerId, TouchPhase phase, Vector2 position): queued, one change per finger per
//             frame (Began, Moved..., Ended); the mouse follows the first touch as on a phone.
//   UI        a tap on a button is what Unity's Button does: if (b.IsActive() && b.IsInteractable()) b.onClick.Invoke()
//             (IsInteractable counts CanvasGroups above it); a toggle tap is toggle.isOn = !toggle.isOn.
//             EventSystem.current is the enabled EventSystem of the live world (the scene must hold one).
//   App       Engine.ApplicationPause(bool paused), Engine.ApplicationQuit(): OnApplicationPause/OnApplicationQuit
//             to every live script; PlayerPrefs are written on both.
//   Art       new Sprite(name), new Material(name), new Mesh { bounds = ... }, AudioClip.Create(...) (length =
//             samples / frequency), new RuntimeAnimatorController(name).AddClip(triggerOrState, seconds, eventMethod),
//             new TextAsset(text).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameTime = 1f / 60f;
        public static string PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
        public static string Version = "1.0";
        public static string DeviceId = "0123456789abcdef";
        public static string DeviceModel = "Android Phone";
        public static string OperatingSystem = "Android OS 9 / API-28";
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static Action<string> Print = s => Console.Out.WriteLine(s);
        public static Action<string> OpenURL = url => Print("OpenURL: " + url);
        public static Action<LogType, string> Log = (type, message) =>
            Console.Error.WriteLine(type == LogType.Log ? message : type + ": " + message);
        public static event Action FrameStarted;

        sealed class Posted { public Action action; public int afterFrame; public double at; }
        static readonly List<Posted> s_Posted = new List<Posted>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_FixedUpdate = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_Update = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_LateUpdate = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_All = new List<MonoBehaviour>();
        internal static bool s_DestroyedSome;

        public static void Post(Action action)
        {
            s_Posted.Add(new Posted { action = action, afterFrame = Time.s_FrameCount, at = double.MinValue });
        }

        public static void Post(Action action, float realSeconds)
        {
            s_Posted.Add(new Posted { action = action, afterFrame = Time.s_FrameCount, at = Time.s_UnscaledTime + realSeconds });
        }

        public static void Run(float seconds)
        {
            double end = Time.s_UnscaledTime + seconds - 1e-6;
            while (Time.s_UnscaledTime < end) Step();
        }

        public static void Step()
        {
            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = FrameTime;
            Time.s_UnscaledTime += FrameTime;
            Time.s_DeltaTime = FrameTime * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;

            Input.Latch();
            SceneManager.RunPendingLoads();
            foreach (Posted p in s_Posted.ToArray())
            {
                if (p.afterFrame >= Time.s_FrameCount || p.at > Time.s_UnscaledTime) continue;
                s_Posted.Remove(p);
                Guard(p.action);
            }
            if (FrameStarted != null)
                foreach (Action handler in FrameStarted.GetInvocationList()) Guard(handler);

            RunStarts();
            float fixedStep = Time.fixedDeltaTime;
            while (Time.s_FixedTime + fixedStep <= Time.s_Time + 1e-6)
            {
                Time.s_FixedTime += fixedStep;
                Time.s_InFixedUpdate = true;
                try
                {
                    RunStarts();
                    Send(s_FixedUpdate, b => b.m_Messages.FixedUpdate);
                    Physics.SimulateTriggers();
                }
                finally { Time.s_InFixedUpdate = false; }
            }

            RunStarts();
            Send(s_Update, b => b.m_Messages.Update);
            Scheduler.RunUpdatePhase();
            Animator.UpdateAll(Time.s_DeltaTime);
            Send(s_LateUpdate, b => b.m_Messages.LateUpdate);
            AudioSource.UpdateAll(Time.s_UnscaledDeltaTime);
            Scheduler.RunEndOfFramePhase();

            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch) o.DestroyNow();
            }
            SceneManager.RunPendingUnloads();
            if (s_DestroyedSome) PruneDestroyed();
        }

        public static void RegisterScene(int buildIndex, string name, Action<Scene> build)
        {
            SceneManager.s_Registered.RemoveAll(r => r.index == buildIndex || r.name == name);
            SceneManager.s_Registered.Add(new SceneManager.Registered { index = buildIndex, name = name, build = build });
        }

        public static Scene[] LoadedScenes()
        {
            var list = new List<Scene>();
            foreach (SceneData d in SceneManager.s_Loaded) list.Add(new Scene(d));
            if (SceneData.DontDestroyOnLoad.roots.Count > 0) list.Add(new Scene(SceneData.DontDestroyOnLoad));
            return list.ToArray();
        }

        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            GameObject root = null;
            SceneManager.BuildInto(SceneData.Assets, () =>
            {
                root = new GameObject(name);
                if (build != null) build(root);
                Serializer.NormalizeTree(root);
            });
            return root;
        }

        public static void DefineLayer(int layer, string name) { LayerMask.s_Names[layer] = name; }

        public static void Touch(int fingerId, TouchPhase phase, Vector2 position) { Input.Queue(fingerId, phase, position); }

        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in LiveScripts()) b.Send(b.m_Messages.OnApplicationPause, paused);
            if (paused) PlayerPrefs.Save();
        }

        public static void ApplicationQuit()
        {
            foreach (MonoBehaviour b in LiveScripts()) b.Send(b.m_Messages.OnApplicationQuit);
            PlayerPrefs.Save();
        }

        // ---- engine internals ----

        static List<MonoBehaviour> LiveScripts()
        {
            return s_All.FindAll(b => !b.m_Destroyed && b.m_Awoken && b.m_GameObject.IsLive && b.m_GameObject.activeInHierarchy);
        }

        internal static void RegisterBehaviour(MonoBehaviour b)
        {
            s_All.Add(b);
            if (b.m_Messages.FixedUpdate != null) s_FixedUpdate.Add(b);
            if (b.m_Messages.Update != null) s_Update.Add(b);
            if (b.m_Messages.LateUpdate != null) s_LateUpdate.Add(b);
        }

        internal static void QueueStart(MonoBehaviour b) { s_StartQueue.Add(b); }

        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                MonoBehaviour[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    if (b.m_Started || !b.m_Running || b.m_Destroyed) continue;
                    b.m_Started = true;
                    b.Send(b.m_Messages.Start);
                }
            }
        }

        static void Send(List<MonoBehaviour> list, Func<MonoBehaviour, System.Reflection.MethodInfo> message)
        {
            foreach (MonoBehaviour b in list.ToArray())
                if (b.m_Running && b.m_Started && !b.m_Destroyed) b.Send(message(b));
        }

        internal static void QueueDestroy(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.m_GameObject;
            if (go != null && go.IsAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        static void PruneDestroyed()
        {
            s_DestroyedSome = false;
            s_All.RemoveAll(b => b.m_Destroyed);
            s_FixedUpdate.RemoveAll(b => b.m_Destroyed);
            s_Update.RemoveAll(b => b.m_Destroyed);
            s_LateUpdate.RemoveAll(b => b.m_Destroyed);
            Physics.s_Colliders.RemoveAll(c => c.m_Destroyed);
            Animator.s_All.RemoveAll(a => a.m_Destroyed);
            AudioSource.s_All.RemoveAll(a => a.m_Destroyed);
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
