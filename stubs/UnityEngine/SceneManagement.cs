// Stand-in for part of the Unity engine: UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode)
// and AsyncOperation. A scene is built by the builder the host registered for its build index and name
// (Engine.RegisterScene); a LoadScene completes at the start of the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A loaded scene, the prefab/asset pseudo-scene, or the DontDestroyOnLoad scene.
    internal sealed class SceneData
    {
        public string name;
        public int buildIndex = -1;
        public bool isAsset;
        public readonly List<GameObject> roots = new List<GameObject>();

        public static readonly SceneData Assets = new SceneData { name = "(assets)", isAsset = true };
        public static readonly SceneData DontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad" };
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this has no isDone, progress or completed event, so code
    /// can't follow the operation through it.
    /// </summary>
    public class AsyncOperation : YieldInstruction { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public bool IsValid() { return m_Data != null && !m_Data.isAsset; }

        public GameObject[] GetRootGameObjects()
        {
            if (m_Data == null || m_Data.isAsset) return new GameObject[0];
            return m_Data.roots.FindAll(g => !g.m_Destroyed).ToArray();
        }
    }

    public static class SceneManager
    {
        internal sealed class Registered { public int index; public string name; public Action<Scene> build; }
        internal static readonly List<Registered> s_Registered = new List<Registered>();
        internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Action> s_PendingLoads = new List<Action>();
        static readonly List<SceneData> s_PendingUnloads = new List<SceneData>();
        static readonly Stack<SceneData> s_Building = new Stack<SceneData>();

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Registered r = s_Registered.Find(x => x.index == sceneBuildIndex);
            if (r == null) { Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings."); return; }
            s_PendingLoads.Add(() => Load(r, mode));
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Registered r = s_Registered.Find(x => x.name == sceneName);
            if (r == null) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings."); return; }
            s_PendingLoads.Add(() => Load(r, mode));
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(s_Loaded.Find(s => s.name == name));
        }

        // The scene leaves the loaded list now; its objects are destroyed at the end of the frame.
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData d = scene.m_Data;
            // Unloading the only loaded scene goes ahead here, whereas Unity refuses to unload the
            // last loaded scene.
            if (d == null || !s_Loaded.Contains(d)) return null;
            s_Loaded.Remove(d);
            s_PendingUnloads.Add(d);
            return new AsyncOperation();
        }

        static SceneData s_Active;

        // The active scene gets the objects scripts instantiate: the one set while it stays loaded, else the first loaded.
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !s_Loaded.Contains(scene.m_Data)) return false;
            s_Active = scene.m_Data;
            return true;
        }

        internal static SceneData ActiveScene()
        {
            if (s_Active != null && s_Loaded.Contains(s_Active)) return s_Active;
            return s_Loaded.Count > 0 ? s_Loaded[0] : null;
        }

        internal static SceneData SceneForNewObject()
        {
            if (s_Building.Count > 0) return s_Building.Peek();
            SceneData active = ActiveScene();
            if (active == null)
            {
                active = new SceneData { name = "Untitled" };
                s_Loaded.Add(active);
            }
            return active;
        }

        internal static void BuildInto(SceneData target, Action build)
        {
            s_Building.Push(target);
            Lifecycle.BeginDefer();
            try
            {
                build();
                if (!target.isAsset)
                    foreach (GameObject root in target.roots.ToArray()) Serializer.NormalizeTree(root);
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Building.Pop(); Lifecycle.EndDefer(); }
        }

        static void Load(Registered r, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Loaded.ToArray())
                {
                    s_Loaded.Remove(old);
                    foreach (GameObject go in old.roots.ToArray()) go.DestroyNow();
                }
                Time.s_LevelLoadTime = Time.s_Time;
            }
            // The placeholder scene made for objects created before any load goes once the first real scene comes, if empty.
            s_Loaded.RemoveAll(d => d.buildIndex < 0 && d.name == "Untitled" && d.roots.Count == 0);
            var data = new SceneData { name = r.name, buildIndex = r.index };
            s_Loaded.Add(data);
            BuildInto(data, () => r.build(new Scene(data)));
        }

        internal static void RunPendingLoads()
        {
            Action[] loads = s_PendingLoads.ToArray();
            s_PendingLoads.Clear();
            foreach (Action a in loads) a();
        }

        internal static void RunPendingUnloads()
        {
            SceneData[] unloads = s_PendingUnloads.ToArray();
            s_PendingUnloads.Clear();
            foreach (SceneData d in unloads)
                foreach (GameObject go in d.roots.ToArray()) go.DestroyNow();
        }
    }
}
