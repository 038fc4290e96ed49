/*
 * Keeps the platform and scene prefabs assigned in the inspector and chooses which one the
 * generator spawns next. Both arrays share one global index space, platforms first and scenes
 * after. The appearance dictionaries and both caches are keyed by that index, and the conversion
 * methods translate between it and per-type local indices. Start must build the dictionaries and
 * caches before GetNextObjectIndex is called; that method fills the caches in a first pass and
 * reads them back in a weighted random draw. GetObject makes a new instance of the chosen prefab
 * on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using InfiniteRunner.Game;
using InfiniteRunner.InfiniteObjects;

namespace InfiniteRunner.InfiniteGenerator
{
    public class InfiniteObjectManager_Multiplayer : MonoBehaviour, I_InfiniteObjectsManager
    {
        /// <summary>
        /// Set in Awake to the instance that woke most recently; DontDestroyOnLoad keeps its
        /// GameObject alive across scene loads.
        /// </summary>
        public static InfiniteObjectManager_Multiplayer instance;

        public InfiniteRunner.InfiniteObjects.PlatformObject[] platforms;
        public Transform platformParent;

        public InfiniteRunner.InfiniteObjects.SceneObject[] scenes;
        public Transform sceneParent;

        /// <summary>
        /// Keyed by global object index. An object without an AppearanceRules or
        /// AppearanceProbability component has no entry here and is never weighed by
        /// GetNextObjectIndex.
        /// </summary>
        private Dictionary<int, AppearanceRules> appearanceRules;
        private Dictionary<int, AppearanceProbability> appearanceProbability;

        /// <summary>
        /// Scratch lists indexed by global object index and sized to the total object count in
        /// Start; GetNextObjectIndex writes them in its first pass and reads them in its second.
        /// </summary>
        private List<float> probabilityCache;
        private List<bool> objectCanSpawnCache;

        InfiniteObjectHistory infiniteObjectHistory;

        public void Awake()
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// Runs after Awake and before Start, so InfiniteObjectGenerator.instance must already
        /// exist when this object is enabled. It hands the generator this manager and the
        /// SectionSelection on the same GameObject.
        /// </summary>
        void OnEnable()
        {
            InfiniteObjectGenerator.instance.sectionSelection = GetComponent<SectionSelection>();
            InfiniteObjectGenerator.instance.infiniteObjectManager = this;
        }

        public void Start()
        {
            infiniteObjectHistory = InfiniteObjectHistory.instance;

            appearanceRules = new Dictionary<int, AppearanceRules>();
            appearanceProbability = new Dictionary<int, AppearanceProbability>();
            probabilityCache = new List<float>();
            objectCanSpawnCache = new List<bool>();

            // Global index layout: with 3 platforms and 2 scenes, indices 0-2 are platforms and
            // 3-4 are scenes, matching ObjectIndexToObject.
            int numInfiniteObjects = platforms.Length + scenes.Length;

            for (int i = 0; i < numInfiniteObjects; i++)
            {
                // Adds one slot per object so that every global index is valid in both caches,
                // even for objects without appearance components.
                probabilityCache.Add(0);
                objectCanSpawnCache.Add(false);

                GameplayObject infiniteObject = ObjectIndexToObject(i);

                infiniteObject.Init();

                AppearanceRules ar = infiniteObject.GetComponent<AppearanceRules>();
                if (ar != null)
                {
                    appearanceRules.Add(i, ar);
                    ar.Init();
                }

                AppearanceProbability ap = infiniteObject.GetComponent<AppearanceProbability>();
                if (ap != null)
                {
                    appearanceProbability.Add(i, ap);
                    ap.Init();
                }
            }

            // Runs only after the first loop has registered every rule set, so each
            // AppearanceRules receives every object paired with its global index, in n*n calls for
            // n objects.
            for (int o = 0; o < numInfiniteObjects; o++)
            {
                GameplayObject infiniteObject = ObjectIndexToObject(o);

                for (int ar = 0; ar < numInfiniteObjects; ar++)
                {
                    if (appearanceRules.ContainsKey(ar))
                    {
                        appearanceRules[ar].AssignIndexToObject(infiniteObject, o);
                    }
                }
            }
        }

        /// <summary>
        /// Instantiates a fresh copy of the prefab each time, then initializes it, parents it under
        /// the matching transform and stores localIndex on it.
        /// </summary>
        public GameplayObject GetObject(int localIndex, ObjectType objectType)
        {
            GameplayObject o = null;
            InfiniteObject[] list = null;

            switch (objectType)
            {
                case ObjectType.Platform:
                    list = platforms;
                    break;
                case ObjectType.Scene:
                    list = scenes;
                    break;
            }
            o = Instantiate(list[localIndex].gameObject).GetComponent<GameplayObject>();

            o.Init();
            AssignParent(o);
            o.SetLocalIndex(localIndex);

            return o;
        }

        public void AssignParent(InfiniteObject infiniteObject)
        {
            switch (infiniteObject.GetObjectType())
            {
                case ObjectType.Platform:
                    infiniteObject.SetParent(platformParent);
                    break;
                case ObjectType.Scene:
                    infiniteObject.SetParent(sceneParent);
                    break;
            }
        }

        /// <summary>
        /// Example: with 4 platforms, scene local index 2 becomes global index 6, and
        /// ObjectIndexToLocalIndex turns 6 back into 2. Any other object type gives -1.
        /// </summary>
        public int LocalIndexToObjectIndex(int localIndex, ObjectType objectType)
        {
            switch (objectType)
            {
                case ObjectType.Platform:
                    return localIndex;
                case ObjectType.Scene:
                    return platforms.Length + localIndex;
            }

            return -1;
        }

        public int ObjectIndexToLocalIndex(int objectIndex, ObjectType objectType)
        {
            switch (objectType)
            {
                case ObjectType.Platform:
                    return objectIndex;
                case ObjectType.Scene:
                    return objectIndex - platforms.Length;
            }

            return -1;
        }

        public GameplayObject LocalIndexToInfiniteObject(int localIndex, ObjectType objectType)
        {
            switch (objectType)
            {
                case ObjectType.Platform:
                    return platforms[localIndex];
                case ObjectType.Scene:
                    return scenes[localIndex];
            }

            return null;
        }

        public int GetTotalObjectCount()
        {
            return platforms.Length + scenes.Length;
        }

        /// <summary>
        /// Maps a global index back to its prefab using the platforms-first layout; an index past
        /// the last scene gives null.
        /// </summary>
        GameplayObject ObjectIndexToObject(int objectIndex)
        {
            if (objectIndex < platforms.Length)
            {
                return platforms[objectIndex];
            }
            if (objectIndex < platforms.Length + scenes.Length)
            {
                return scenes[objectIndex - platforms.Length];
            }
            return null;
        }

        /// <summary>
        /// Returns a local index into the platforms or scenes array, or -1 when no candidate has a
        /// positive weight. An object's weight is its probability at the current distance times its
        /// rule adjustment, and objects whose rules forbid spawning get no weight.
        /// </summary>
        public int GetNextObjectIndex(ObjectType objectType, ObjectSpawnData spawnData)
        {
            GameplayObject[] infiniteObjects = null;

            switch (objectType)
            {
                case ObjectType.Platform:
                    infiniteObjects = platforms;
                    break;
                case ObjectType.Scene:
                    infiniteObjects = scenes;
                    break;
            }

            float totalPoints = 0;
            float objectAdjustment = 0;
            // Scenes query the history with the flag set to true, platforms with it set to false.
            float totalDistance = infiniteObjectHistory.GetTotalDistance(objectType == ObjectType.Scene);

            int objectIndex;
            for (int o = 0; o < infiniteObjects.Length; o++)
            {
                objectIndex = LocalIndexToObjectIndex(o, objectType);

                if (!appearanceRules.ContainsKey(objectIndex) || !appearanceProbability.ContainsKey(objectIndex))
                {
                    continue;
                }

                objectCanSpawnCache[objectIndex] = appearanceRules[objectIndex].CanSpawnObject(totalDistance, spawnData);

                if (!objectCanSpawnCache[objectIndex])
                {
                    continue;
                }

                objectAdjustment = appearanceRules[objectIndex].ProbabilityAdjustment(totalDistance);

                // special case: object has instant highest priority
                if (objectAdjustment == float.MaxValue)
                {
                    // A float.MaxValue adjustment ends the pass and makes totalPoints nonzero.
                    // Earlier candidates then hold a near-zero share of float.MaxValue, so the
                    // draw below effectively returns this object.
                    probabilityCache[objectIndex] = objectAdjustment;
                    totalPoints = float.MaxValue;
                    break;
                }

                probabilityCache[objectIndex] = appearanceProbability[objectIndex].GetProbability(totalDistance) * objectAdjustment;
                totalPoints += probabilityCache[objectIndex];
            }

            // no objects can spawn
            if (totalPoints == 0)
            {
                return -1;
            }

            // Walks the candidates, accumulating weights until Random.value falls inside one's
            // share. Example: weights 1, 2, 1 give a total of 4; a draw of 0.6 fails at 0 (1/4 =
            // 0.25), then succeeds at 1 (3/4 = 0.75), so 1 is returned.
            float point = Random.value;
            float check = 0;
            float cache = 0;

            // Stops before the last object, whose local index is returned when no earlier share
            // covers the draw.
            for (int o = 0; o < infiniteObjects.Length - 1; o++)
            {
                objectIndex = LocalIndexToObjectIndex(o, objectType);

                if (!objectCanSpawnCache[objectIndex])
                {
                    continue;
                }

                cache = probabilityCache[objectIndex];

                // special case: object has instant highest priority
                if (cache == float.MaxValue)
                {
                    return o;
                }

                if (point <= (check + cache) / totalPoints)
                {
                    return o;
                }

                check += cache;
            }

            return infiniteObjects.Length - 1;
        }
    }
}
