/*
 * Builds and recycles an endless track of platforms, each paired with a scene piece, in front of a
 * player that stays near the origin while the world is shifted backward. Start clones a startup
 * prefab, moves its pieces under this object and keeps its persistence data. The start button
 * loads that data into the shared InfiniteObjectHistory, which from then on tracks the top and
 * bottom of the scene chain and the platform chain. Each spawn places a platform at the far edge
 * of the previous one, stretches it by the player's speed, adds a scene piece with the same
 * stretch and records both in the history. MoveObjects shifts the chains, retires pieces left
 * behind and asks for more. Offline, pieces are chosen by probability rules per section; online,
 * the network manager records a list of indices that clients replay through
 * RPC_Receive_BuildTrack, and spawning then only reveals pieces that were built hidden.
 */
#region Namespaces

using UnityEngine;
using System.Collections.Generic;
using InfiniteRunner.Game;
using InfiniteRunner.Player;
using InfiniteRunner.InfiniteObjects;

#endregion

namespace InfiniteRunner.InfiniteGenerator
{

    public class InfiniteObjectGenerator : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Assigned in Awake, so the component that woke last is the one other code reaches.
        /// </summary>
        public static InfiniteObjectGenerator instance;
        public LevelChoice contentLevel;
        public GameObject infObjects_PRD;
        public GameObject infObjects_DEBUG;
        /// <summary>
        /// Compared against sqrMagnitude values, so it is a squared distance: a horizon of 300
        /// units is stored as 90000.
        /// </summary>
        public float sqrHorizonWorlds;
        /// <summary>
        /// Extra distance behind the player, beyond half a stretched platform length, that the
        /// oldest piece must pass before MoveObjects retires it.
        /// </summary>
        public float removeHorizon;
        /// <summary>
        /// When true, PlatformSpawned clears spawnData.useWidthBuffer before choosing a scene; only
        /// ResetValues sets the flag back to true.
        /// </summary>
        public bool spawnFullLength;

        [HideInInspector]
        public SectionSelection sectionSelection;

        /// <summary>
        /// Set false in Start and ResetValues; while true, MoveObjects stops offline spawning but
        /// still spawns online.
        /// </summary>
        private bool stopObjectSpawns;

        /// <summary>
        /// Section state handed to GetNextObjectIndex for both platforms and scenes; SetupSection
        /// moves it between section end, section start and mid section.
        /// </summary>
        private ObjectSpawnData spawnData;

        private PlayerController playerController;

        private Transform playerTransform;

        [HideInInspector]
        public I_InfiniteObjectsManager infiniteObjectManager;

        private InfiniteObjectHistory infiniteObjectHistory;

        /// <summary>
        /// Filled only on the network manager, with each platform index followed by its scene
        /// index, so Count / 2 is the number of pairs built.
        /// </summary>
        private List<int> sync_TrackList;

        /// <summary>
        /// Online platforms in spawn order; GetPlatformForPosZ and RPC_Receive_RemoveObstacle use
        /// its indices, so every peer must build the same sequence.
        /// </summary>
        private List<PlatformObject> mp_platformList;

        /// <summary>
        /// Persistence component of the last startup clone; OnStartButtonPressed and
        /// RemoveStartupObjects load it into the history.
        /// </summary>
        private InfiniteObjectPersistence startupPersistence;

        /// <summary>
        /// Time of the last garbage check; MoveObjects runs that check and the follow-up spawn at
        /// most once every 0.1 seconds.
        /// </summary>
        private float lastUpdateTime;

        #endregion

        /// <summary>
        /// Every platform and scene spawned since the list was last cleared; online it is the set
        /// SpawnObjectRun scans, and MoveObjects drops pieces as it retires them.
        /// </summary>
        [field: HideInInspector]
        public List<GameplayObject> GameplayObjectsList { get; private set; }

        public float finishLinePositionZ { get; private set; }

        public void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Must finish before the start button fires, since OnStartButtonPressed needs the history
        /// and spawnData set up here. The spawnData values match those ResetValues restores.
        /// </summary>
        public void Start()
        {
            infiniteObjectHistory = InfiniteObjectHistory.instance;

            GameplayObjectsList = new List<GameplayObject>();

            sync_TrackList = new List<int>();

            mp_platformList = new List<PlatformObject>();

            stopObjectSpawns = false;

            spawnData = new ObjectSpawnData {
                useWidthBuffer = true,
                section = 0,
                sectionStart = false,
                sectionEnd = false 
            };

            // Any other LevelChoice value activates neither content root.
            switch (contentLevel)
            {
                case LevelChoice.A_LoadingLanes_PRD:
                    infObjects_PRD.SetActive(true);
                    break;
                case LevelChoice.B_LoadingLanes_DEV_DEBUG:
                    infObjects_DEBUG.SetActive(true);
                    break;
            }
            GameManager.instance.OnStartButton += OnStartButtonPressed;
            ShowStartupObjects();
        }

        /// <summary>
        /// Picks the tutorial or normal persistence prefab from GameManager and clones it; returns
        /// null when the chosen prefab is unset, which makes ShowStartupObjects return false.
        /// </summary>
        private GameObject CreateStartupObjects(bool showTutorial)
        {
            InfiniteObjectPersistence infiniteObjectPersistence = showTutorial ? GameManager.instance.tutorialObject : GameManager.instance.startupObject;

            if (infiniteObjectPersistence != null)
            {
                return Instantiate(infiniteObjectPersistence.gameObject);
            }

            return null;
        }

        public bool ShowStartupObjects()
        {
            // On desktop the GameManager flag decides; on mobile the tutorial shows until the
            // "prefs_TutorialDone" preference reads true.
            bool showTutorial = (!_Cn.IsMobile() && GameManager.instance.showTutorial) || (_Cn.IsMobile() && !PlayerPrefsX.GetBool("prefs_TutorialDone"));
            GameObject startupObjectInstance = CreateStartupObjects(showTutorial);

            if (startupObjectInstance == null)
                return false;

            // Every gameplay object in the clone is initialised before any group is moved out of
            // it.
            GameplayObject[] gameplayObjects = startupObjectInstance.GetComponentsInChildren<GameplayObject>();

            foreach (GameplayObject gameplayObject in gameplayObjects)
            {
                gameplayObject.Init();
            }

            // Pass 0 handles the "Scenes" child and pass 1 the "Platforms" child; the clone must
            // have both, because the child count of the found transform is read without a null
            // check.
            for (int i = 0; i < 2; i++)
            {
                bool isScene = i == 0;

                Transform rootStartupPersistence = startupObjectInstance.transform.Find(isScene ? "Scenes" : "Platforms");

                // Runs backward because SetParent removes the group from this root: with three
                // groups, moving index 0 first would shift the others down and a forward loop
                // would skip one.
                for (int j = rootStartupPersistence.childCount - 1; j >= 0; j--)
                {
                    Transform groupObject = rootStartupPersistence.GetChild(j);

                    groupObject.SetParent(transform);

                    GameplayObject[] objectsFromParent;

                    if (isScene)
                    {
                        objectsFromParent = groupObject.GetComponentsInChildren<SceneObject>();
                    }
                    else
                    {
                        objectsFromParent = groupObject.GetComponentsInChildren<PlatformObject>();
                    }

                    for (int k = 0; k < objectsFromParent.Length; k++)
                    {
                        // Each scene or platform piece, and on platforms each coin below it, is
                        // flagged through EnableDestroyOnDeactivation.
                        objectsFromParent[k].EnableDestroyOnDeactivation();

                        Transform parentTransform = objectsFromParent[k].GetTransform().parent;
                        // A piece whose direct transform parent holds a GameplayObject is linked
                        // to it as its infinite-object parent, rebuilding the prefab's chain;
                        // top-level groups now sit under this generator and get no link here.
                        GameplayObject gameplayObject = parentTransform.GetComponent<GameplayObject>();

                        if (gameplayObject != null)
                        {
                            objectsFromParent[k].SetInfiniteObjectParent(gameplayObject);
                        }

                        if (!isScene)
                        {
                            PlatformObject platform = (PlatformObject)objectsFromParent[k];
                            CoinObject[] coins = platform.GetComponentsInChildren<CoinObject>();
                            for (int m = 0; m < coins.Length; m++)
                            {
                                coins[m].EnableDestroyOnDeactivation();
                            }
                        }
                    }
                }
            }

            // The persistence component is read before the clone is destroyed; the groups were
            // already moved out, so only the emptied shell goes.
            startupPersistence = startupObjectInstance.GetComponent<InfiniteObjectPersistence>();

            Destroy(startupObjectInstance.gameObject);

            return true;
        }

        #region Play Again functions
        /// <summary>
        /// Reloads the startup persistence into a freshly initialised history and destroys the
        /// current top scene and top platform.
        /// </summary>
        private void RemoveStartupObjects()
        {
            infiniteObjectHistory.Init(infiniteObjectManager.GetTotalObjectCount(), infiniteObjectManager);

            infiniteObjectHistory.LoadInfiniteObjectPersistence(startupPersistence);

            GameplayObject sceneObject = infiniteObjectHistory.GetTopInfiniteObject(true);
            GameplayObject platformObject = infiniteObjectHistory.GetTopInfiniteObject(false);

            if (sceneObject != null)
            {
                Destroy(sceneObject.gameObject);
            }

            if (platformObject != null)
            {
                Destroy(platformObject.gameObject);
            }
        }

        /// <summary>
        /// Order matters: ResetValues saves the current objects in the history before removal, the
        /// startup pieces are then rebuilt, and ReadyFromReset deactivates the saved pieces and
        /// activates the new chains.
        /// </summary>
        public void RecreateStartupObjects()
        {
            ResetValues();

            RemoveStartupObjects();

            ShowStartupObjects();

            ReadyFromReset();
        }
        #endregion 

        /// <summary>
        /// Loads the startup pieces into the history and hands the top scene and platform to the
        /// manager through AssignParent. The section stored in the startup data becomes the active
        /// section in both sectionSelection and spawnData so the two agree. The player is cached
        /// here, so SpawnObjectRun online and PrepareForRevive need this to have run first.
        /// </summary>
        private void OnStartButtonPressed()
        {
            if (!GameManager.network.IsOnline)
            {
                InfiniteObjectManager_Singleplayer.instance.InitProbabilities();
            }

            infiniteObjectHistory.Init(infiniteObjectManager.GetTotalObjectCount(), infiniteObjectManager);

            infiniteObjectHistory.LoadInfiniteObjectPersistence(startupPersistence);

            infiniteObjectManager.AssignParent(infiniteObjectHistory.GetTopInfiniteObject(true));

            infiniteObjectManager.AssignParent(infiniteObjectHistory.GetTopInfiniteObject(false));

            int prevSectionUsed = infiniteObjectHistory.GetPreviousSection();

            sectionSelection.SetActiveSectionsManually(prevSectionUsed);

            spawnData.section = prevSectionUsed;

            playerController = PlayerController.instance;
            playerTransform = playerController.transform;
        }

        #region Spawn functions
        /// <summary>
        /// Online, reveals pre-built hidden pieces: a piece at or ahead of the player is shown when
        /// its position moved 90 back along z is inside the squared horizon, e.g. at z = 200, x = y
        /// = 0 the value is 110² = 12100. Offline, builds at most one platform per call, when there
        /// is none yet or the top platform lies within the horizon; MoveObjects keeps calling it.
        /// </summary>
        public void SpawnObjectRun(bool activateImmediately)
        {
            if (GameManager.network.IsOnline)
            {
                foreach (GameplayObject gameplayObject in GameplayObjectsList)
                {
                    // only look ahead
                    if (gameplayObject.GetTransform().position.z >= playerTransform.position.z)
                    {
                        if ((gameplayObject.GetTransform().position - Vector3.forward * 90f).sqrMagnitude < sqrHorizonWorlds)
                        {
                            gameplayObject.childObject.SetActive(true);
                        }
                    }
                }
            }
            else
            {
                GameplayObject objectToCheckBuild = infiniteObjectHistory.GetTopInfiniteObject(false);

                if (objectToCheckBuild == null || objectToCheckBuild.GetTransform().position.sqrMagnitude < sqrHorizonWorlds)
                {
                    objectToCheckBuild = BuildPlatform(objectToCheckBuild, activateImmediately);
                }
            }
        }

        /// <summary>
        /// Only the network manager adds to sync_TrackList, so this must run there for the loop to
        /// end. With multiplayerTrackLength 10 it builds 10 platform/scene pairs (20 entries)
        /// unless a spawn fails earlier, then appends the finish-line platform with scene 0,
        /// returning 22 entries.
        /// </summary>
        public List<int> BuildMultiplayerTrack()
        {
            mp_platformList.Clear();
            sync_TrackList.Clear();
            GameplayObjectsList.Clear();

            GameplayObject gameplayObject = infiniteObjectHistory.GetTopInfiniteObject(false);

            while (gameplayObject == null || sync_TrackList.Count/2 < _Cn.multiplayerTrackLength)
            {
                GameplayObject nextObject = BuildPlatform(gameplayObject, false);

                // No platform can be spawned (an error is shown): the finish follows the last one built.
                if (nextObject == null)
                {
                    break;
                }
                gameplayObject = nextObject;
            }

            gameplayObject = BuildPlatform(gameplayObject, false, _Cn.MP_FinishLineIndex, 0);

            return sync_TrackList;
        }

        /// <summary>
        /// Replays the manager's list two entries at a time as platform index then scene index; [3,
        /// 1, 5, 0] builds two pairs, an odd trailing entry is ignored, and null only clears the
        /// lists. Pieces stay hidden until SpawnObjectRun reveals them.
        /// </summary>
        public void RPC_Receive_BuildTrack(int[] intArray)
        {
            mp_platformList.Clear();
            GameplayObjectsList.Clear();

            if (intArray == null)
            {
                return;
            }

            GameplayObject gameplayObject = infiniteObjectHistory.GetTopInfiniteObject(false);

            for (int i = 0; i + 1 < intArray.Length; i += 2)
            {
                gameplayObject = BuildPlatform(gameplayObject, false, intArray[i], intArray[i + 1]);
                Debug.Log("multiplayerTrackList[" + i + "] = " + intArray[i]);
                Debug.Log("multiplayerTrackList[" + (i + 1) + "] = " + intArray[i + 1]);

            }
        }

        /// <summary>
        /// Starts the new platform at the far edge of the previous one: its centre plus half its
        /// collider length, or half of 90 without a collider. SpawnPlatform then adds half the new
        /// length, so a previous centre of 100 and size 90 gives an edge at 145 and, with a new
        /// length of 108, a centre at 199. With no previous platform the edge is the origin.
        /// Returns the new top platform, or null when nothing could be spawned.
        /// </summary>
        public GameplayObject BuildPlatform(GameplayObject prevPlatform, bool activateImmediately, int predefinedPlatformIndex = -1, int predefinedSceneIndex = -1)
        {
            Vector3 position = Vector3.zero;

            if (prevPlatform != null)
            {
                float prevPlatformSize = 90f;
                BoxCollider boxCollider = prevPlatform.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    prevPlatformSize = boxCollider.size.z;
                }
                position = prevPlatform.GetTransform().position + (prevPlatformSize / 2) * Vector3.forward;
            }

            PlatformObject platform = SpawnObjects(position, activateImmediately, predefinedPlatformIndex);

            if (platform == null)
            {
                Debug.LogWarning("CRITICAL ERROR WHEN BUILDING TRACK!");
                return null;
            }
            else
            {
                PlatformSpawned(platform, activateImmediately, predefinedSceneIndex);
            }

            return infiniteObjectHistory.GetTopInfiniteObject(false);
        }

        /// <summary>
        /// Sections advance only offline or on the manager, so clients keep the section state they
        /// have. An index of -1, from the probability rules or passed in, pauses the game, logs the
        /// section state and returns null.
        /// </summary>
        private PlatformObject SpawnObjects(Vector3 position, bool activateImmediately, int predefinedPlatformIndex = -1)
        {
            // Determine next section to use (if any)
            if (!GameManager.network.IsOnline || GameManager.network.IsManager)
            {
                SetupSection();
            }

            // Find the index to use for the next platform
            int platformIndex = -1;
            if (predefinedPlatformIndex == -1)
            {
                platformIndex = infiniteObjectManager.GetNextObjectIndex(ObjectType.Platform, spawnData);
            }
            else
            {
                platformIndex = predefinedPlatformIndex;
            }
            

            if (platformIndex == -1)
            {
                StartCoroutine(GameManager.instance.PauseGame(true, true, TutorialType.None));

                Debug.LogError("Unable to spawn platform. No platforms can be spawned based on the probability rules at distance " + infiniteObjectHistory.GetTotalDistance(false) + " within section " + spawnData.section + (spawnData.sectionStart ? " (Transitioning from section " + spawnData.prevSection + ")" : string.Empty));


                Debug.Log("infiniteObjectHistory.HasSpawnedSectionStart() " + infiniteObjectHistory.HasSpawnedSectionStart());
                Debug.Log("infiniteObjectHistory.HasSpawnedSectionEnd() " + infiniteObjectHistory.HasSpawnedSectionEnd());

                Debug.Log("spawnData.sectionStart " + spawnData.sectionStart);
                Debug.Log("spawnData.sectionEnd " + spawnData.sectionEnd);
                Debug.Log("spawnData.prevSection " + spawnData.prevSection);

                return null;
            }

            // Spawn the next platform
            PlatformObject platform = SpawnPlatform(platformIndex, position, activateImmediately);
            
            // Online, every platform joins mp_platformList on every peer; only the manager also
            // records the index, before PlatformSpawned adds the matching scene index.
            if (GameManager.network.IsOnline)
            {
                mp_platformList.Add(platform);
                if (GameManager.network.IsManager)
                {
                    Debug.Log("multiplayerLaneList[" + sync_TrackList.Count + "] = " + platformIndex);
                    sync_TrackList.Add(platformIndex);
                }
            }

            return platform;
        }
        
        /// <summary>
        /// The platform must carry a BoxCollider, read here without a null check.
        /// </summary>
        public PlatformObject SpawnPlatform(int localIndex, Vector3 position, bool activateImmediately)
        {
            PlatformObject platform = (PlatformObject)infiniteObjectManager.GetObject(localIndex, ObjectType.Platform);
            GameplayObjectsList.Add(platform);

            // Stretch is 1 plus the player's 0-to-1 speed times platformStretchFactor: speed 0.5
            // and a factor of 0.4 give 1.2, a length of 108 and a collider of the same depth.
            float speedMultiplier = 1f;
            if (PlayerController.instance != null)
            {
                speedMultiplier += PlayerController.instance.GetCurrentSpeedMultiplier0to1() * _Cn.platformStretchFactor;
            }

            float platformZSize = 90f * speedMultiplier;

            Vector3 zScaler = new Vector3(1, 1, speedMultiplier);

            BoxCollider boxCollider = platform.GetComponent<BoxCollider>();

            Vector3 boxColliderSize = boxCollider.size;
            boxColliderSize.z = platformZSize;
            boxCollider.size = boxColliderSize;

            platform.childTransform.localScale = zScaler;

            Quaternion rotation = Quaternion.LookRotation(Vector3.forward);
            platform.Orient(position + Vector3.forward * (platformZSize / 2), rotation);

            // The visual child is hidden before activation; with activateImmediately it appears
            // after 0.1 to 0.15 seconds, otherwise it waits for SpawnObjectRun.
            platform.childObject.SetActive(false);

            platform.Activate();

            if (activateImmediately)
            {
                StartCoroutine(ActivateDelay(platform.childObject, Random.Range(0.1f, 0.15f)));
            }

            int objectIndex = infiniteObjectManager.LocalIndexToObjectIndex(localIndex, ObjectType.Platform);

            // The history returns the previous top platform; when there was one it is linked to
            // the new platform, otherwise the new platform also becomes the bottom of an empty
            // chain.
            InfiniteObject previousTop = infiniteObjectHistory.ObjectSpawned(objectIndex, 0f, rotation.eulerAngles.y, ObjectType.Platform, platform);
            if (previousTop != null)
            {
                previousTop.SetInfiniteObjectParent(platform);
            }
            else
            {
                infiniteObjectHistory.SetBottomInfiniteObject(false, platform);
            }

            infiniteObjectHistory.AddTotalDistance(platformZSize, false, spawnData.section);

            return platform;
        }

        /// <summary>
        /// Chooses and places the scene for a platform that was just spawned, then records whether
        /// the platform started or ended a section so SetupSection can move on.
        /// </summary>
        private void PlatformSpawned(PlatformObject platform, bool activateImmediately, int predefinedSceneIndex = -1)
        {
            if (spawnFullLength)
            {
                spawnData.useWidthBuffer = false;
            }

            int sceneToSpawn = -1;
            if (predefinedSceneIndex == -1)
            {
                sceneToSpawn = infiniteObjectManager.GetNextObjectIndex(ObjectType.Scene, spawnData);
            }
            else
            {
                sceneToSpawn = predefinedSceneIndex;
            }
            

            Vector3 sceneSpawnPos = Vector3.zero;
            SceneObject topScene = infiniteObjectHistory.GetTopInfiniteObject(true) as SceneObject;

            if (topScene == null)
            {
                topScene = infiniteObjectHistory.GetTopInfiniteObject(true) as SceneObject;
            }

            // A scene is placed at the platform's position only when the history already has a
            // scene; otherwise it goes to the origin.
            if (topScene)
            {
                sceneSpawnPos = platform.transform.position;
            }

            // The scene takes the platform's z scale, so both pieces have the same stretched
            // length.
            SpawnSceneObject(sceneToSpawn, sceneSpawnPos, platform.childTransform.localScale.z, activateImmediately);

            if (platform.sectionStart)
            {
                infiniteObjectHistory.DidSpawnSectionStart();
            }
            else if (platform.sectionEnd)
            {
                infiniteObjectHistory.DidSpawnSectionEnd();
            }

            if (GameManager.network.IsOnline)
            {
                if (GameManager.network.IsManager)
                {
                    Debug.Log("multiplayerWorldList[" + sync_TrackList.Count + "] = " + sceneToSpawn);
                    sync_TrackList.Add(sceneToSpawn);
                }
            }
        }

        /// <summary>
        /// Moves spawnData through three stages. Example: previous section 0, distance now maps to
        /// 1, no end spawned yet: sectionEnd is set and prevSection becomes 0. After the end piece
        /// spawns, the next call sees the end flag and sets sectionStart with section 1, storing 1
        /// as the previous section. Once the start piece has spawned, sectionStart is cleared for
        /// mid section.
        /// </summary>
        private void SetupSection()
        {
            // Get the previously active section
            int prevActiveSection = infiniteObjectHistory.GetPreviousSection();
            // Determine which section to use for the next platform
            int newSection = sectionSelection.GetSection(infiniteObjectHistory.GetTotalDistance(false));

            // Section is about to end!
            if (newSection != prevActiveSection && !infiniteObjectHistory.HasSpawnedSectionEnd())
            {
                spawnData.sectionEnd = true;
                spawnData.prevSection = prevActiveSection;
            }

            // Section has ended. Start of new section!
            else
            {
                spawnData.sectionEnd = false;

                // New section!
                if (newSection != prevActiveSection &&
                    infiniteObjectHistory.HasSpawnedSectionEnd())
                {
                    spawnData.sectionStart = true;
                    spawnData.section = newSection;
                    infiniteObjectHistory.SetPreviousSection(newSection);
                }

                // Mid section
                else if (spawnData.section == prevActiveSection &&
                             infiniteObjectHistory.HasSpawnedSectionStart())
                {
                    spawnData.sectionStart = false;
                }
            }
        }

        /// <summary>
        /// Returns the first platform whose far edge, centre plus 45 times the current stretch,
        /// reaches posZ, or -1 past them all. Centres 50 and 150 at stretch 1 give edges 95 and
        /// 195, so posZ 120 maps to index 1. Uses today's speed, not the stretch applied at spawn.
        /// </summary>
        public int GetPlatformForPosZ(float posZ)
        {
            float speedMultiplier = 1f + (PlayerController.instance.GetCurrentSpeedMultiplier0to1() * _Cn.platformStretchFactor);

            for (int i = 0; i < mp_platformList.Count; i++)
            {
                if (mp_platformList[i].GetTransform().position.z + (45f * speedMultiplier) >= posZ)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Unlike platforms, a scene is oriented at the given position with no half-length offset,
        /// and adds 90 times its stretch to the scene chain's distance.
        /// </summary>
        public SceneObject SpawnSceneObject(int localIndex, Vector3 position, float stretchSize, bool activateImmediately)
        {
            SceneObject scene = (SceneObject)infiniteObjectManager.GetObject(localIndex, ObjectType.Scene);
            Quaternion rotation = Quaternion.LookRotation(Vector3.forward);
            scene.Orient(position, rotation);
            GameplayObjectsList.Add(scene);

            Vector3 zScaler = new Vector3(1, 1, stretchSize);
            scene.childTransform.localScale = zScaler;

            scene.childObject.SetActive(false);

            scene.Activate();

            if (activateImmediately)
            {
                StartCoroutine(ActivateDelay(scene.childObject, Random.Range(0.05f, 0.1f)));
            }

            int objectIndex = infiniteObjectManager.LocalIndexToObjectIndex(localIndex, ObjectType.Scene);

            InfiniteObject previousTop = infiniteObjectHistory.ObjectSpawned(objectIndex, 0f, rotation.eulerAngles.y, ObjectType.Scene, scene);

            if (previousTop != null)
            {
                previousTop.SetInfiniteObjectParent(scene);
            }
            else
            {
                infiniteObjectHistory.SetBottomInfiniteObject(true, scene);
            }

            infiniteObjectHistory.AddTotalDistance(90f * stretchSize, true, spawnData.section);

            return scene;
        }

        /// <summary>
        /// Shows the object after the given delay; SpawnPlatform and SpawnSceneObject use it with
        /// short random delays.
        /// </summary>
        private System.Collections.IEnumerator ActivateDelay(GameObject obj, float delay)
        {
            yield return new WaitForSeconds(delay);

            obj.SetActive(true);
        }
        #endregion


        /// <summary>
        /// Shifts the top of the scene chain (pass 0) and the platform chain (pass 1) back by
        /// moveDistance; a negative value moves the world forward, as PrepareForRevive uses.
        /// </summary>
        public void MoveObjects(float moveDistance, Transform lastPlayerTransform)
        {
            // Nothing to move
            if (moveDistance == 0)
            {
                return;
            }

            // The garbage check and respawn run at most every 0.1 seconds, however often objects
            // move.
            bool timeForGarbageCheck = false;
            if (Time.time - lastUpdateTime > 0.1f)
            {
                timeForGarbageCheck = true;
                lastUpdateTime = Time.time;
            }

            Vector3 moveVector = Vector3.forward * moveDistance;

            InfiniteObject infiniteObject = null;
            Transform infiniteObjectTransform = null;

            for (int i = 0; i < 2; i++)
            {
                infiniteObject = infiniteObjectHistory.GetTopInfiniteObject(i == 0);
                if (infiniteObject != null)
                {
                    infiniteObjectTransform = infiniteObject.GetTransform();

                    Vector3 position = infiniteObjectTransform.position;
                    position -= moveVector;
                    infiniteObjectTransform.position = position;

                    if (timeForGarbageCheck)
                    {
                        infiniteObject = infiniteObjectHistory.GetBottomInfiniteObject(i == 0);

                        // Speed buffer
                        float speedMultiplier = 1f;
                        if (PlayerController.instance != null)
                        {
                            speedMultiplier += PlayerController.instance.GetCurrentSpeedMultiplier0to1() * _Cn.platformStretchFactor;
                        }

                        // The bottom piece is retired once its centre, in the player's local
                        // space, is further behind than half a stretched platform plus
                        // removeHorizon: stretch 1 and removeHorizon 10 retire it below z = -55.
                        // At most one piece per chain goes each check.
                        if (lastPlayerTransform.InverseTransformPoint(infiniteObject.GetTransform().position).z < (45f * speedMultiplier + removeHorizon) * -1)
                        {
                            infiniteObjectHistory.ObjectRemoved(i == 0);
                            infiniteObject.Deactivate();
                            GameplayObjectsList.Remove((GameplayObject)infiniteObject);
                        }
                    }
                }
            }

            if (timeForGarbageCheck)
            {
                // Online spawning ignores stopObjectSpawns; offline it is skipped while the flag
                // is set.
                if (GameManager.network.IsOnline)
                {
                    SpawnObjectRun(true);
                }
                else if (!stopObjectSpawns)
                {
                    SpawnObjectRun(true);
                }
            }
        }

        /// <summary>
        /// Without respawn points on the current platform, pulls the world back by
        /// extraReviveDistance and returns the zero vector.
        /// </summary>
        public Vector3 PrepareForRevive()
        {
            PlatformObject currentPlayerPlatform = infiniteObjectHistory.GetCurrentPlayerPlatform();

            if (currentPlayerPlatform.respawnPoints.Length == 0)
            {
                MoveObjects(-1f * _Cn.extraReviveDistance, playerTransform);
                return Vector3.zero;
            }

            float speedMultiplier = 1f;
            if (PlayerController.instance != null)
            {
                speedMultiplier += PlayerController.instance.GetCurrentSpeedMultiplier0to1() * _Cn.platformStretchFactor;
            }

            // Find respawn position closest to player
            Vector3 closestPositionPoint = Vector3.zero;
            // The zero vector doubles as the mark that no point has been chosen; the first point
            // is always taken.
            float closestDistance = 99999f;
            foreach (Vector3 relativeRespawnPoint in currentPlayerPlatform.respawnPoints)
            {
                Vector3 scaledRespawnPoint = relativeRespawnPoint;
                scaledRespawnPoint.z *= speedMultiplier;
                Vector3 globalRespawnPoint = currentPlayerPlatform.transform.position + scaledRespawnPoint;

                float distance = (globalRespawnPoint - playerTransform.position).magnitude;
                // Points at or behind z = 0 win over points ahead: once a point behind is chosen,
                // only a closer or equally close point at or behind z = 0 replaces it, while a
                // chosen point ahead is replaced by any such point or by a closer one. Points at z
                // -5 (distance 5) and 10 (distance 10) give -5 in either order.
                if (closestPositionPoint != Vector3.zero)
                {
                    if (closestPositionPoint.z < 0)
                    {
                        if (globalRespawnPoint.z > 0)
                        {
                            continue;
                        }

                        if (distance > closestDistance)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (globalRespawnPoint.z > 0 && distance > closestDistance)
                        {
                            continue;
                        }
                    }
                }

                closestPositionPoint = globalRespawnPoint;
                closestDistance = distance;
            }

            // Moving the world by the chosen z brings that point to z = 0; the straight-line
            // distance to it is taken off the player's total move distance.
            MoveObjects(closestPositionPoint.z, playerTransform);
            playerController.ReduceTotalMoveDistance(closestDistance);
            return closestPositionPoint;
        }

        /// <summary>
        /// Restores spawnData to its Start values, has the history save the current objects and
        /// resets section selection; RecreateStartupObjects calls this first.
        /// </summary>
        public void ResetValues()
        {
            stopObjectSpawns = false;

            spawnData.useWidthBuffer = true;
            spawnData.section = 0;
            spawnData.sectionStart = false;
            spawnData.sectionEnd = false;

            infiniteObjectHistory.SaveObjectsReset();

            sectionSelection.ResetValues();
        }

        /// <summary>
        /// Deactivates every scene and platform under the saved chain, inactive ones included,
        /// flagging them for EnableDestroyOnDeactivation first when online, then activates every
        /// piece under the current top scene and platform. Nothing happens when the history saved
        /// nothing.
        /// </summary>
        public void ReadyFromReset()
        {
            GameplayObject savedObject = infiniteObjectHistory.GetSavedInfiniteObjects();
            if (savedObject == null)
            {
                return;
            }

            GameplayObject[] gameplayObjects = null;

            for (int i = 0; i < 2; i++)
            {
                if (i == 0)
                {
                    gameplayObjects = savedObject.GetComponentsInChildren<SceneObject>(true);
                }
                else
                {
                    gameplayObjects = savedObject.GetComponentsInChildren<PlatformObject>(true);
                }

                for (int j = 0; j < gameplayObjects.Length; j++)
                {
                    if (GameManager.network.IsOnline)
                    {
                        gameplayObjects[j].EnableDestroyOnDeactivation();
                    }
                    gameplayObjects[j].Deactivate();
                }
            }

            for (int k = 0; k < 2; k++)
            {
                savedObject = infiniteObjectHistory.GetTopInfiniteObject(k == 0);
                if (savedObject != null)
                {
                    if (k == 0)
                    {
                        gameplayObjects = savedObject.GetComponentsInChildren<SceneObject>(true);
                    }
                    else
                    {
                        gameplayObjects = savedObject.GetComponentsInChildren<PlatformObject>(true);
                    }

                    for (int l = 0; l < gameplayObjects.Length; l++)
                    {
                        gameplayObjects[l].Activate();
                    }
                }
            }
        }

        /// <summary>
        /// The platform index follows mp_platformList order; the obstacle is the indexed child of
        /// "WorldObstacles" under the platform's first child, which must exist. Out-of-range
        /// indices or a missing container only log a warning.
        /// </summary>
        public void RPC_Receive_RemoveObstacle(int platformIndex, int obstacleIndex)
        {
            if (platformIndex < 0 || platformIndex >= mp_platformList.Count)
            {
                Debug.LogWarning("Problem finding the right platform " + platformIndex);
                return;
            }

            Transform worldObstaclesTransform = mp_platformList[platformIndex].transform.GetChild(0).Find("WorldObstacles");
            if (worldObstaclesTransform != null)
            {
                Transform obstacleTransform = (obstacleIndex >= 0 && obstacleIndex < worldObstaclesTransform.childCount) ? worldObstaclesTransform.GetChild(obstacleIndex) : null;
                if (obstacleTransform != null)
                {
                    obstacleTransform.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogWarning("Problem finding the right obstacle " + obstacleIndex);
                }
            }
            else
            {
                Debug.LogWarning("Problem finding the right gameobject " + obstacleIndex);
            }
        }
    }
}
