using System.Collections.Generic;
using UnityEngine;
using InfiniteRunner.Game;
using InfiniteRunner.InfiniteObjects;
using InfiniteRunner.Player;

namespace InfiniteRunner.InfiniteGenerator
{
    /// <summary>
    /// Keeps the chain of spawned scenes and platforms, oldest first, the distance each kind has
    /// covered and the state of the current section. The flag isScene picks the scene chain when
    /// true and the platform chain when false. Older pieces hang below newer ones in the
    /// hierarchy, so the newest piece of a kind carries the whole chain.
    /// </summary>
    public class InfiniteObjectHistory : MonoBehaviour
    {
        public static InfiniteObjectHistory instance;

        private List<GameplayObject> sceneChain = new List<GameplayObject>();
        private List<GameplayObject> platformChain = new List<GameplayObject>();

        private float totalSceneDistance;
        private float totalPlatformDistance;

        private int previousSection;
        private bool spawnedSectionStart;
        private bool spawnedSectionEnd;
        private int announcedSection = -1;

        private GameplayObject savedObjects;

        public void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Starts a new run with empty chains. The chain is kept by the pieces themselves (online
        /// every piece is a fresh clone), so the object count and the manager's index maps are not
        /// needed for it.
        /// </summary>
        public void Init(int totalObjectCount, I_InfiniteObjectsManager manager)
        {
            ResetRun();
        }

        /// <summary>
        /// Takes over the startup track: the pieces below each named top, oldest (lowest z) first,
        /// and the distance they cover. Only the fields are read, as the component's object is
        /// already destroyed by now.
        /// </summary>
        public void LoadInfiniteObjectPersistence(InfiniteObjectPersistence persistence)
        {
            if (ReferenceEquals(persistence, null))
            {
                return;
            }

            totalSceneDistance = LoadChain(sceneChain, persistence.topScene, true);
            totalPlatformDistance = LoadChain(platformChain, persistence.topPlatform, false);

            previousSection = persistence.previousSection;
            // The startup track opens its section, and the section has not ended yet.
            spawnedSectionStart = true;
            spawnedSectionEnd = false;
        }

        private float LoadChain(List<GameplayObject> chain, GameplayObject top, bool isScene)
        {
            chain.Clear();
            if (top == null)
            {
                return 0f;
            }

            if (isScene)
            {
                chain.AddRange(top.GetComponentsInChildren<SceneObject>(true));
            }
            else
            {
                chain.AddRange(top.GetComponentsInChildren<PlatformObject>(true));
            }
            chain.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));

            float distance = 0f;
            for (int i = 0; i < chain.Count; i++)
            {
                distance += GetLength(chain[i], isScene);
            }
            return distance;
        }

        public GameplayObject GetTopInfiniteObject(bool isScene)
        {
            List<GameplayObject> chain = GetChain(isScene);
            return chain.Count > 0 ? chain[chain.Count - 1] : null;
        }

        public GameplayObject GetBottomInfiniteObject(bool isScene)
        {
            List<GameplayObject> chain = GetChain(isScene);
            return chain.Count > 0 ? chain[0] : null;
        }

        public void SetBottomInfiniteObject(bool isScene, InfiniteObject infiniteObject)
        {
            List<GameplayObject> chain = GetChain(isScene);
            GameplayObject bottom = infiniteObject as GameplayObject;
            chain.Remove(bottom);
            chain.Insert(0, bottom);
        }

        /// <summary>
        /// Adds the piece on top of its chain and returns the piece that was on top before (null
        /// for the first one), which the caller hangs below the new piece.
        /// </summary>
        public InfiniteObject ObjectSpawned(int objectIndex, float locationOffset, float angle, ObjectType objectType, InfiniteObject infiniteObject)
        {
            List<GameplayObject> chain = GetChain(objectType == ObjectType.Scene);
            GameplayObject previousTop = chain.Count > 0 ? chain[chain.Count - 1] : null;
            chain.Add(infiniteObject as GameplayObject);
            return previousTop;
        }

        /// <summary>
        /// The bottom piece leaves the chain; the caller deactivates it right after.
        /// </summary>
        public void ObjectRemoved(bool isScene)
        {
            List<GameplayObject> chain = GetChain(isScene);
            if (chain.Count > 0)
            {
                chain.RemoveAt(0);
            }
        }

        public bool IsSpawned(GameplayObject gameplayObject)
        {
            return platformChain.Contains(gameplayObject) || sceneChain.Contains(gameplayObject);
        }

        public float GetTotalDistance(bool isScene)
        {
            return isScene ? totalSceneDistance : totalPlatformDistance;
        }

        /// <summary>
        /// The first platform of a run and the first platform of every new section tell the game
        /// which section the player is about to reach, and at what distance of the run.
        /// </summary>
        public void AddTotalDistance(float amount, bool isScene, int section)
        {
            if (isScene)
            {
                totalSceneDistance += amount;
                return;
            }

            totalPlatformDistance += amount;

            if (section != announcedSection)
            {
                announcedSection = section;
                AnnounceSection(section, amount);
            }
        }

        private void AnnounceSection(int section, float platformLength)
        {
            if (GameManager.instance == null || DataManager.instance == null)
            {
                return;
            }

            float ahead = 0f;
            GameplayObject platform = GetTopInfiniteObject(false);
            if (platform != null)
            {
                ahead = platform.GetTransform().position.z - platformLength / 2f - GetPlayerZ();
            }

            GameManager.instance.SetVisitedSection(section, DataManager.instance.GetDistance() + Mathf.Max(ahead, 0f));
        }

        public int GetPreviousSection()
        {
            return previousSection;
        }

        /// <summary>
        /// A new section has begun; its start and end platforms are still to come.
        /// </summary>
        public void SetPreviousSection(int section)
        {
            previousSection = section;
            spawnedSectionStart = false;
            spawnedSectionEnd = false;
        }

        public bool HasSpawnedSectionStart()
        {
            return spawnedSectionStart;
        }

        public bool HasSpawnedSectionEnd()
        {
            return spawnedSectionEnd;
        }

        public void DidSpawnSectionStart()
        {
            spawnedSectionStart = true;
        }

        public void DidSpawnSectionEnd()
        {
            spawnedSectionEnd = true;
        }

        /// <summary>
        /// The platform under the player: the newest one whose front edge the player has passed.
        /// If the player is in front of every platform, the oldest one is returned, so there is
        /// always an answer while the chain has platforms.
        /// </summary>
        public PlatformObject GetCurrentPlayerPlatform()
        {
            List<GameplayObject> chain = GetChain(false);
            float playerZ = GetPlayerZ();

            PlatformObject oldest = null;
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                PlatformObject platform = chain[i] as PlatformObject;
                if (platform == null)
                {
                    continue;
                }

                oldest = platform;
                if (platform.transform.position.z - GetLength(platform, false) / 2f <= playerZ)
                {
                    return platform;
                }
            }

            return oldest;
        }

        /// <summary>
        /// Ends the run for "play again": both chains are kept under one object, the newest scene
        /// (or the newest platform without scenes), and the history starts empty.
        /// </summary>
        public void SaveObjectsReset()
        {
            GameplayObject topScene = GetTopInfiniteObject(true);
            GameplayObject topPlatform = GetTopInfiniteObject(false);

            if (topScene != null)
            {
                if (topPlatform != null)
                {
                    topPlatform.GetTransform().parent = topScene.GetTransform();
                }
                savedObjects = topScene;
            }
            else
            {
                savedObjects = topPlatform;
            }

            ResetRun();
        }

        public GameplayObject GetSavedInfiniteObjects()
        {
            return savedObjects;
        }

        private void ResetRun()
        {
            sceneChain.Clear();
            platformChain.Clear();
            totalSceneDistance = 0f;
            totalPlatformDistance = 0f;
            previousSection = 0;
            spawnedSectionStart = false;
            spawnedSectionEnd = false;
            announcedSection = -1;
        }

        /// <summary>
        /// Destroyed pieces (startup pieces are not pooled) drop out of the chain.
        /// </summary>
        private List<GameplayObject> GetChain(bool isScene)
        {
            List<GameplayObject> chain = isScene ? sceneChain : platformChain;
            chain.RemoveAll(o => o == null);
            return chain;
        }

        /// <summary>
        /// A platform is as long as its box collider (the generator stretches it with speed), a
        /// scene 90 units times its stretch.
        /// </summary>
        private float GetLength(GameplayObject gameplayObject, bool isScene)
        {
            if (isScene)
            {
                return gameplayObject.childTransform != null ? 90f * gameplayObject.childTransform.localScale.z : 90f;
            }

            BoxCollider boxCollider = gameplayObject.GetComponent<BoxCollider>();
            return boxCollider != null ? boxCollider.size.z : 90f;
        }

        private float GetPlayerZ()
        {
            return PlayerController.instance != null ? PlayerController.instance.transform.position.z : 0f;
        }
    }
}
