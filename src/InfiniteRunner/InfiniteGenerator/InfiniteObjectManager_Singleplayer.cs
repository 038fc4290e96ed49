/*
 * Builds its platform and scene lists at runtime from GameObjects passed to InitLanes and
 * InitWorlds, then chooses which object the generator spawns next. Start creates the lists,
 * dictionaries and caches, so it has to run before either Init call. Lanes must be registered
 * before worlds, because global indices follow registration order while LocalIndexToObjectIndex
 * assumes platforms come first. InitProbabilities then gives every object to every rule set and
 * resets each probability. GetNextObjectIndex makes a weighted random draw over cached weights,
 * and GetObject returns the registered object itself or an activated copy of it.
 */
using System.Collections.Generic;
using UnityEngine;
using InfiniteRunner.InfiniteObjects;
using InfiniteRunner.Game;

namespace InfiniteRunner.InfiniteGenerator
{
    public class InfiniteObjectManager_Singleplayer : MonoBehaviour, I_InfiniteObjectsManager
    {
        public static InfiniteObjectManager_Singleplayer instance;

        public Transform platformParent;
        public Transform sceneParent;

        /// <summary>
        /// Every registered object in registration order; an object's position here equals its key
        /// in both appearance dictionaries.
        /// </summary>
        private List<GameplayObject> allInfiniteObjects;

        private List<GameplayObject> allPlatforms;
        private List<GameplayObject> allScenes;

        private Dictionary<int, AppearanceRules> appearanceRules;
        private Dictionary<int, AppearanceProbability> appearanceProbability;

        private List<float> probabilityCache;
        private List<bool> objectCanSpawnCache;

        InfiniteObjectHistory infiniteObjectHistory;

        /// <summary>
        /// Next global index to hand out; it goes up by one per registered object and is never
        /// reset in this class.
        /// </summary>
        private int initIndex = 0;

        public void Awake()
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

        void OnEnable()
        {
            InfiniteObjectGenerator.instance.sectionSelection = GetComponent<SectionSelection>();
            InfiniteObjectGenerator.instance.infiniteObjectManager = this;
        }

        private void Start()
        {
            infiniteObjectHistory = InfiniteObjectHistory.instance;

            appearanceRules = new Dictionary<int, AppearanceRules>();
            appearanceProbability = new Dictionary<int, AppearanceProbability>();
            probabilityCache = new List<float>();
            objectCanSpawnCache = new List<bool>();

            allPlatforms = new List<GameplayObject>();
            allScenes = new List<GameplayObject>();
            allInfiniteObjects = new List<GameplayObject>();
        }

        /// <summary>
        /// Registers each lane's PlatformObject and then deactivates the lane GameObject, so when
        /// online GetObject clones the lane instead of returning it.
        /// </summary>
        public void InitLanes(GameObject[] lanes)
        {
            foreach(GameObject go in lanes)
            {
                GameplayObject infiniteObject = go.GetComponent<PlatformObject>();
                allPlatforms.Add(infiniteObject);
                InitInfiniteObject(infiniteObject, initIndex);

                go.SetActive(false);
            }
        }

        /// <summary>
        /// Scene objects keep their active state, so when online GetObject returns them directly
        /// for as long as they stay active.
        /// </summary>
        public void InitWorlds(GameObject[] worlds)
        {
            foreach (GameObject go in worlds)
            {
                GameplayObject infiniteObject = go.GetComponent<SceneObject>();
                allScenes.Add(infiniteObject);
                InitInfiniteObject(infiniteObject, initIndex);
            }
        }

        /// <summary>
        /// The index argument is always the current initIndex. Each object must carry both
        /// AppearanceRules and AppearanceProbability, because each is initialized right after
        /// lookup. Dictionary.Add throws on a repeated key, so an index must not be reused.
        /// </summary>
        void InitInfiniteObject(GameplayObject infiniteObject, int index)
        {
            allInfiniteObjects.Add(infiniteObject);

            infiniteObject.Init();

            AssignParent(infiniteObject);

            probabilityCache.Add(0);
            objectCanSpawnCache.Add(false);

            AppearanceRules ar = infiniteObject.GetComponent<AppearanceRules>();
            appearanceRules.Add(index, ar);
            ar.Init();

            AppearanceProbability ap = infiniteObject.GetComponent<AppearanceProbability>();
            appearanceProbability.Add(index, ap);
            ap.Init();

            initIndex++;
        }

        /// <summary>
        /// Call once all lanes and worlds are registered. Each rule set then knows every object by
        /// its global index, and each object's probability values start from their reset state.
        /// </summary>
        public void InitProbabilities()
        {
            for (int o = 0; o < allInfiniteObjects.Count; o++)
            {
                for (int ar = 0; ar < allInfiniteObjects.Count; ar++)
                {
                    appearanceRules[ar].AssignIndexToObject(allInfiniteObjects[o], o);
                }

                appearanceProbability[o].ResetValues();
            }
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

        public int LocalIndexToObjectIndex(int localIndex, ObjectType objectType)
        {
            switch (objectType)
            {
                case ObjectType.Platform:
                    return localIndex;
                case ObjectType.Scene:
                    // Example: with 4 registered lanes, world local index 1 maps to global index
                    // 5. ObjectIndexToLocalIndex reverses this, and other types give -1.
                    return allPlatforms.Count + localIndex;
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
                    return objectIndex - allPlatforms.Count;
            }

            return -1;
        }

        public GameplayObject LocalIndexToInfiniteObject(int localIndex, ObjectType objectType)
        {
            switch (objectType)
            {
                case ObjectType.Platform:
                    return allPlatforms[localIndex];
                case ObjectType.Scene:
                    return allScenes[localIndex];
            }

            return null;
        }

        public int GetTotalObjectCount()
        {
            return allPlatforms.Count + allScenes.Count;
        }

        /// <summary>
        /// Offline, the registered object itself is returned, so repeated calls share one instance.
        /// Online, an active registered object is returned as is, while an inactive one, such as
        /// any lane after InitLanes, is cloned and the clone is activated.
        /// </summary>
        public GameplayObject GetObject(int localIndex, ObjectType objectType)
        {
            if (GameManager.network.IsOnline)
            {
                switch (objectType)
                {
                    case ObjectType.Platform:
                        if (allPlatforms[localIndex].gameObject.activeSelf)
                        {
                            return allPlatforms[localIndex];
                        }
                        else
                        {
                            GameplayObject copy = Instantiate(allPlatforms[localIndex]);
                            copy.gameObject.SetActive(true);
                            return copy;
                        }
                    case ObjectType.Scene:
                        if (allScenes[localIndex].gameObject.activeSelf)
                        {
                            return allScenes[localIndex];
                        }
                        else
                        {
                            GameplayObject copy = Instantiate(allScenes[localIndex]);
                            copy.gameObject.SetActive(true);
                            return copy;
                        }
                }
            }
            else
            {
                switch (objectType)
                {
                    case ObjectType.Platform:
                        return allPlatforms[localIndex];
                    case ObjectType.Scene:
                        return allScenes[localIndex];
                }

            }

            return null;
        }

        /// <summary>
        /// Makes the same two-pass weighted draw as the multiplayer manager. Here every registered
        /// object of the type is weighed, since registration adds both components for each one, and
        /// unknown object types return -1 before any work is done.
        /// </summary>
        public int GetNextObjectIndex(ObjectType objectType, ObjectSpawnData spawnData)
        {
            List<GameplayObject> infiniteObjects = null;

            switch (objectType)
            {
                case ObjectType.Platform:
                    infiniteObjects = allPlatforms;
                    break;
                case ObjectType.Scene:
                    infiniteObjects = allScenes;
                    break;
                default:
                    return -1;
            }

            float totalPoints = 0;
            float objectAdjustment = 0;
            // Scenes pass true and platforms pass false when asking the history for the distance.
            float totalDistance = infiniteObjectHistory.GetTotalDistance(objectType == ObjectType.Scene);

            int objectIndex;
            for (int o = 0; o < infiniteObjects.Count; o++)
            {
                objectIndex = LocalIndexToObjectIndex(o, objectType);

                // Recomputed on each call, before the second pass reads it to skip forbidden
                // objects.
                objectCanSpawnCache[objectIndex] = appearanceRules[objectIndex].CanSpawnObject(totalDistance, spawnData);

                if (!objectCanSpawnCache[objectIndex])
                {
                    continue;
                }

                objectAdjustment = appearanceRules[objectIndex].ProbabilityAdjustment(totalDistance);

                // special case: object has instant highest priority
                if (objectAdjustment == float.MaxValue)
                {
                    // float.MaxValue marks an object that must win: the pass stops, and the second
                    // loop returns this object as soon as it reaches it.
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

            // Example: platform weights 0.5, forbidden, and 1.5 give a total of 2. A draw of 0.3
            // fails at 0 ((0 + 0.5) / 2 = 0.25), skips 1, and the loop ends before 2, so the
            // fallback returns 2.
            float point = Random.value;
            float check = 0;
            float cache = 0;

            // The last object is never tested here. It is the result whenever no earlier share
            // covers the draw.
            for (int o = 0; o < infiniteObjects.Count - 1; o++)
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

            return infiniteObjects.Count - 1;
        }
    }
}
