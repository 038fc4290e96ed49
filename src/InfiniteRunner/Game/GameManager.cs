/*
 * Runs one game session, solo or as an online race: it holds the game state, drives the start
 * sequence as a chain of coroutines, and ends, revives, pauses, restarts or leaves the run.
 * Co_StartGame is the main path: it resets run data, waits online for the shared track and for all
 * peers, plays the countdown and drive-down, and only then sets the state to Active. Coin pickups
 * and relayed moves are ignored until then. Other components reach it through the static instance
 * set in Awake, and it calls the manager singletons cached in Start, so Start must have run before
 * any run begins. Peers live in AllPlayer, keyed by peer id; lobby events fill it, and rank,
 * podium and relayed player actions read it.
 */
using System.Collections;
using System.Collections.Generic;
using GameSparks.RT;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using InfiniteRunner.Game.GUI;
using InfiniteRunner.Game.GUI.Lobby;
using InfiniteRunner.Game.GUI.Podium;
using InfiniteRunner.InfiniteGenerator;
using InfiniteRunner.InfiniteObjects;
using InfiniteRunner.Player;
using UnityEngine;
using System.Linq;
using System;

namespace InfiniteRunner.Game
{
    /// <summary>
    /// One per scene, reachable through instance; its events let other components react to start,
    /// revive, death and pause without a reference back to each caller.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        // -------------------------------
        // Variables
        // -------------------------------
        #region Variables

        public static GameManager instance;
        /// <summary>
        /// These static references are filled from the singletons in Start and shared with any code
        /// that reads them through the class.
        /// </summary>
        public static INetwork network;
        public static Characters characters;
        public static Boards boards;

        public delegate void GenericHandler();
        public event GenericHandler OnStartButton;
        public event GenericHandler OnStartGame;
        public event GenericHandler OnPlayerRevive;
        public event GenericHandler OnPlayerDeath;
        public delegate void PauseHandler(bool paused);
        public event PauseHandler OnPauseGame;
        /// <summary>
        /// Changed to true only by the offline path of PauseGame; ResetData, RestartGame and
        /// BackToMainMenu set it back to false.
        /// </summary>
        public bool GamePaused { get; private set; }
        public bool godMode;

        public bool enableAllPowerUps = false;
        public bool showTutorial { get; set; }
        public InfiniteObjectPersistence tutorialObject;
        public InfiniteObjectPersistence startupObject;

        /// <summary>
        /// Moves from Inactive (Awake) to MovingBehindPlayer (ResetData), then Countdown,
        /// StartAnimation and Active during the start sequence. Game over, crossing the finish line
        /// or losing the session sets it back to Inactive, and the start coroutines stop at their
        /// next check when they see it.
        /// </summary>
        public GameState gameState { get; private set; }
        /// <summary>
        /// Stays -1 until the online drive-down begins; a player's finish time is Time.time minus
        /// this value.
        /// </summary>
        private float multiplayerStartTime;

        private InfiniteObjectGenerator infiniteObjectGenerator;
        private GUIStateMachine guiManager;
        private DataManager dataManager;
        private AudioManager audioManager;
        private AchievementManager achievementManager;
        private StatisticManager statisticManager;
        private InputController inputController;
        private CameraController cameraController;

        private PlayerController playerController;

        private GameObject menuPlayer;
        private Animator menuPlayerAnim;

        private GameObject snowFallMenu;
        private GameObject snowFallIngame;
        /// <summary>
        /// Each coin listed here is told when the double-coin powerup turns on or off.
        /// </summary>
        [HideInInspector] public List<CoinObject> AllCoins = new List<CoinObject>();
        /// <summary>
        /// Keyed by network peer id; the local player is stored under its own id next to the remote
        /// copies.
        /// </summary>
        public Dictionary<int, PlayerController> AllPlayer { get; private set; }

        /// <summary>
        /// Holds one flag per SectionType value, indexed by the section's integer value;
        /// Globetrotter completes once every flag is true.
        /// </summary>
        private bool[] traveledSections;
        public bool DoubleCoinActive { get; private set; }
        /// <summary>
        /// These three fields hold one pending section visit: SetVisitedSection sets them, and
        /// UpdateGame uses them once the run distance reaches tempSectionDistance.
        /// </summary>
        private bool newSection = false;
        private float newSectionValue = 0;
        private float tempSectionDistance;

        /// <summary>
        /// ResetData sets the multiplier back to 1 and the time to 0 at each start.
        /// </summary>
        public float ExtraSpeedMultiplier { get; private set; }
        public float ExtraSpeedTime { get; private set; }

        public TutorialType TutorialType { get; private set; }

        /// <summary>
        /// Keys for the achievement targets, read once in Start from each achievement's quantity.
        /// </summary>
        private enum AchCons
        {
            doubleDimes_coins,
            WeAdmitItsAHardGame_fails
        }
        private Dictionary<AchCons, int> achConsDict = new Dictionary<AchCons, int>()
        {
            { AchCons.doubleDimes_coins, 0 },
            { AchCons.WeAdmitItsAHardGame_fails, 0 },
        };
        /// <summary>
        /// Keys for the per-life double-coin counters: the temporary value is the coin count when
        /// the powerup began, and the other adds up the coins earned while it was active.
        /// </summary>
        private enum AchVars
        {
            coins_tempWithDoubleCoin,
            coins_withDoubleCoin
        }
        private Dictionary<AchVars, int> achDict = new Dictionary<AchVars, int>()
        {
            { AchVars.coins_withDoubleCoin, 0 },
            { AchVars.coins_tempWithDoubleCoin, 0 }
        };

        /// <summary>
        /// Set only when the local owner reports that its drive-down ended; PlayerStartAnimation
        /// waits for it, for at most 3 seconds.
        /// </summary>
        private bool startingAnimationFinished;
        /// <summary>
        /// Set by ChangeMenuWithRealPlayer; PlayerStartAnimation waits on it before the countdown
        /// continues, then clears it.
        /// </summary>
        private bool startAnimation;

        /// <summary>
        /// Half the measured round trip in milliseconds; it shortens the last countdown step so
        /// peers reach Go at about the same moment.
        /// </summary>
        private int latency;
        private int roundTrip;
        /// <summary>
        /// Only the size of the most recent packet is kept; each send or receive overwrites it.
        /// </summary>
        private int packetSize_sent;
        private int packetSize_incoming;

        #endregion


        // -------------------------------
        // Base Methods
        // -------------------------------
        #region Base Methods

        public void Awake()
        {
            // Set in Awake so that other components can find the instance in their own Start.
            instance = this;
            gameState = GameState.Inactive;

            AllPlayer = new Dictionary<int, PlayerController>();

            // The tutorial keeps being shown until the stored preference is true.
            showTutorial = !PlayerPrefsX.GetBool("prefs_TutorialDone", false);
        }

        public void Start()
        {
            // These singletons must already exist; later calls use these fields directly.
            network = GameSparksManager.Instance;
            characters = Characters.instance;
            boards = Boards.instance;
            infiniteObjectGenerator = InfiniteObjectGenerator.instance;
            audioManager = AudioManager.instance;
            guiManager = GUIStateMachine.instance;
            dataManager = DataManager.instance;
            achievementManager = AchievementManager.instance;
            statisticManager = StatisticManager.instance;
            inputController = InputController.instance;
            cameraController = CameraController.instance;

            // Both snowfall objects must be children of the main camera; if Find returns null,
            // reading gameObject throws.
            snowFallMenu = Camera.main.transform.Find("Snowfall_Menu").gameObject;
            snowFallIngame = Camera.main.transform.Find("Snowfall_Ingame").gameObject;

            // The models go to the active scene; the loading screen's, active until now, is unloaded
            // once the game is loaded and would take them with it.
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(gameObject.scene);

            // Menu
            menuPlayer = Instantiate(Characters.instance.shopContainer, new Vector3(0f, 9f, -11.54f), Quaternion.identity);

            // Ingame
            GameObject playerCon = Instantiate(Characters.instance.playerContainer);
            // The in-game player comes from a fresh copy of the player container; SpawnHeroes uses
            // PlayerController.instance only if this field is still null.
            playerController = playerCon.GetComponent<PlayerController>();
            
            // Needs both menuPlayer and playerController to exist, because it puts the selected
            // character and board on both.
            UpdateCharModelAndBoard();

            audioManager.PlayCrowd(SoundEffects.CrowdMenu);

            // The targets are read once here, so later changes to those achievements are not seen
            // until the scene starts again.
            achConsDict[AchCons.doubleDimes_coins] = achievementManager.GetAchievement(AchievementTitle.DoubleDimes).quantity;
            achConsDict[AchCons.WeAdmitItsAHardGame_fails] = achievementManager.GetAchievement(AchievementTitle.WeAdmitItsAHardGame).quantity;

            // Sized by the number of SectionType values, so a section's integer value indexes it
            // directly.
            traveledSections = new bool[Enum.GetValues(typeof(SectionType)).Length];
        }
        #endregion


        // -------------------------------
        // Game Setup / Update / Flow
        // -------------------------------
        #region Game Setup / Update / Flow

        public void UpdateGame(float moveDistance)
        {
            // Called with the distance moved in this step; offline this adds to the score, online
            // it only updates the rank.
            UpdateScore(moveDistance);

            // Example: after SetVisitedSection(2, 150), slot 2 is marked on the first call where
            // the distance is 150 or more.
            if (newSection && tempSectionDistance <= dataManager.GetDistance())
            {
                // When Globetrotter is already completed, newSection stays true, so this check
                // repeats on every call and does nothing.
                if (!achievementManager.IsAchievementCompleted(AchievementTitle.Globetrotter))
                {
                    newSection = false;
                    // newSectionValue is a float; the cast below truncates it, so 2.7 marks slot
                    // 2.
                    if (newSectionValue < Enum.GetValues(typeof(SectionType)).Length)
                    {
                        traveledSections[(int)newSectionValue] = true;

                        if (traveledSections.All(x => x == true))
                        {
                            achievementManager.CompleteAchievement(AchievementTitle.Globetrotter, true);
                        }
                    }
                }
            }
        }


        private void UpdateScore(float moveDistance)
        {
            // Online, the score shown is the race position; it comes from the players' z
            // positions, not from distance.
            if (network.IsOnline)
            {
                int myRank = GetMyRank();
                dataManager.SetMultiplayerRank(myRank);
                CanvasLogicInGame.instance.UpdateMultiplayerRanking(infiniteObjectGenerator.finishLinePositionZ, AllPlayer.Values, myRank);
            }
            else
            {
                dataManager.AddToScore(moveDistance);
                dataManager.CheckAndIncrementIngameScoreMultiplier();
            }
        }

        /// <summary>
        /// Runs the whole start sequence as a coroutine so that it can wait on the network and on
        /// animations over several frames.
        /// </summary>
        public void StartGame(GameStartFrom replayState)
        {
            StartCoroutine(Co_StartGame(replayState));
            
        }

        /// <summary>
        /// The value of replayState picks the path. GameStartFrom.Start is what Revive passes: it
        /// resumes the run, keeps section and achievement progress, and skips the countdown and
        /// drive-down. Other values start a fresh run with the full countdown.
        /// </summary>
        public IEnumerator Co_StartGame(GameStartFrom replayState)
        {
            // Wind sound and OnStartButton belong only to a fresh start, not to resuming after a
            // revive.
            if(replayState != GameStartFrom.Start)
            {
                audioManager.PlaySoundEffect(SoundEffects.StartSceneWind);
                if(OnStartButton != null)
                    OnStartButton();
            }
            

            // Sets the state to MovingBehindPlayer, which the following waits rely on as their
            // starting point.
            ResetData(replayState);
            SetManagerFollower();
            GetReferences();
            ResetStatsAndGameplayElements();
            // The steps below run in a fixed order: connect data, spawn and place the player,
            // share the track and set the camera, wait for all peers, then ready, countdown and
            // start.
            yield return StartCoroutine(WaitForReady());

            SetAllPlayersConnectedData();

            SpawnHeroes();
            yield return StartCoroutine(WaitForSpawn());

            SetAllPlayersReadyData(replayState);
            yield return StartCoroutine(WaitForSetup());
            // Game over, quitting or a dropped session sets the state to Inactive while a wait is
            // running; this check and the ones after it stop the sequence there.
            if (gameState == GameState.Inactive)
            {
                yield break;
            }

            yield return StartCoroutine(PlayerGetReady(replayState));
            if (gameState == GameState.Inactive)
            {
                yield break;
            }

            yield return StartCoroutine(PlayerStartAnimation(replayState));
            if (gameState == GameState.Inactive)
            {
                yield break;
            }
            // This coroutine yields nothing before its end, so it runs in full within this call
            // and the state is Active on the next line.
            StartCoroutine(SetRemainingStartVariables(replayState));
            if (gameState == GameState.Inactive)
            { yield break;}

            // OnStartGame is raised only after the state is Active, so its handlers can rely on
            // gameplay being live.
            if (OnStartGame != null)
                OnStartGame();

            audioManager.StopSoundEffect(SoundEffects.StartSceneWind);

        }

        private void ResetData(GameStartFrom replayState)
        {
            // A resumed run keeps its rewarded-video flag, visited sections and double-coin
            // counters; only fresh starts clear them.
            if(replayState != GameStartFrom.Start)
            {
                dataManager.SetRewardedVideoShownThisRun(false);
                traveledSections = new bool[Enum.GetValues(typeof(SectionType)).Length];

                // Achievements
                foreach (AchVars key in achDict.Keys.ToList())
                {
                    achDict[key] = 0;
                }

            }

            // Input stays off through setup and countdown; PlayerGetReady turns it back on.
            inputController.enabled = false;
            
            gameState = GameState.MovingBehindPlayer;
            GamePaused = false;
            // -1 means the race clock has not started; PlayerStartAnimation sets it online.
            multiplayerStartTime = -1f;
            ExtraSpeedMultiplier = 1f;
            ExtraSpeedTime = 0;

            CurvedShader.instance.gameObject.SetActive(true);
        }

        void SetManagerFollower()
        {
        }
        void GetReferences()
        {
        }
        void ResetStatsAndGameplayElements()
        {
        }
        IEnumerator WaitForReady()
        {
            yield break;
        }
        private void SetAllPlayersConnectedData()
        {
        }
        private void SpawnHeroes()
        {
            if(playerController == null)
            {
                playerController = PlayerController.instance;
            }
        }
        private IEnumerator WaitForSpawn()
        {
            if (network.IsOnline)
            {
                foreach (KeyValuePair<int, PlayerController> kvp in AllPlayer)
                {
                    if (kvp.Value == playerController)
                    {
                        // Peer id 2 maps to slot value 0, peer 1 to -1 and peer 3 to +1. Only one
                        // ChangeSlots step is taken, toward the positive side when the value is
                        // above 0 and the other side otherwise.
                        SlotPosition targetSlot = (SlotPosition)(kvp.Key - 2);
                        if (targetSlot != SlotPosition.Center)
                        {
                            playerController.ChangeSlots((int)targetSlot > 0 ? true : false, false, false);
                        }
                    }
                }
            }
            yield break;
        }
        private void SetAllPlayersReadyData(GameStartFrom replayState)
        {
            SlotPosition targetPosition = SlotPosition.Center;

            if (network.IsOnline)
            {
                // Online, the camera follows the slot that WaitForSpawn just moved the player to;
                // offline it stays centered.
                targetPosition = playerController.CurrentSlotPosition;
                if (network.IsManager)
                {
                    // Only the manager builds the track; it sends it to the other peers as a byte
                    // array, and they wait for it in WaitForSetup.
                    List<int> track = infiniteObjectGenerator.BuildMultiplayerTrack();
                    byte[] trackData = MathHelper.GetByteArrayFromIntArray(track.ToArray());
                    network.RPC_Send_Track(trackData);
                }
            }
            cameraController.SetPlayerAndPosition(replayState, targetPosition);
        }
        private IEnumerator WaitForSetup()
        {
            if (network.IsOnline)
            {
                if(!network.IsManager)
                {
                    // A non-manager waits until the track arrives; the loop also ends if the
                    // session drops, so it cannot outlast the connection.
                    while (!network.TrackReceived && network.IsOnline)
                    {
                        yield return null;
                    }
                }


                // Sent only after the track is in place, so the clock sync comes after the shared
                // level setup.
                network.SERVER_Send_SyncClock();

                // Every client blocks here until the network reports that all peers are ready,
                // or the session ends, which ends the start. There is no timeout.
                while (!network.IsEveryoneReady && network.IsOnline)
                {
                    yield return null;
                }
                // A dropped session turns the start into an abort by marking the game Inactive,
                // which Co_StartGame checks next.
                if (!network.IsOnline)
                {
                    gameState = GameState.Inactive;
                }
            }
            yield break;
        }
        private IEnumerator PlayerGetReady(GameStartFrom replayState)
        {
            // The one-frame wait lets the setup from the previous steps settle before the lobby
            // closes and input comes back.
            yield return null;

            if (network.IsOnline)
            {
                LobbyManagerUI.instance.Deactivate();
            }

            inputController.enabled = true;
            inputController.SetPlayerController();
            
            // A resumed run skips the countdown GUI, crowd sound and menu character's ready
            // animation.
            if (replayState == GameStartFrom.Start)
                yield break;

                audioManager.PlayCrowd(SoundEffects.CrowdGo);
                guiManager.ChangeGUIState(GUIState.Countdown);
                cameraController.StartCountdown();
                menuPlayerAnim.SetTrigger(ShopAnimation.GetReady.ToString());
                audioManager.PlaySoundEffect(SoundEffects.Footsteps);
        }
        public void SetStartingAnimationFinished(PlayerController fromPlayer)
        {
            // Only the local owner's report ends the wait in PlayerStartAnimation; every player,
            // remote or local, still gets StartGame.
            if (fromPlayer.IsOwner)
            {
                startingAnimationFinished = true;
            }
            fromPlayer.StartGame();
        }
        public void ChangeMenuWithRealPlayer()
        {
            // Hides the menu character and shows the in-game model in its place; setting
            // startAnimation lets the waiting countdown go on.
            menuPlayer.SetActive(false);
            playerController.charManager.SetModelStatus(true);
            startAnimation = true;
        }

        private IEnumerator PlayerStartAnimation(GameStartFrom replayState)
        {
            // After a revive the player continues at once, without countdown or drive-down.
            if (replayState == GameStartFrom.Start)
            {
                playerController.StartGame();
                yield break;
            }
            

            float latencySec = 0;
            if (network.IsOnline) {
				// Milliseconds to seconds; for example, a latency of 80 becomes 0.08.
				latencySec = latency / 1000f;
                Debug.Log("latencySec: " + latencySec);
			}

            CanvasLogicCountdown.instance.SetCountdownGraphic(CountdownState.Ready);

            float safetyBreak = 0f;

            bool boardSound = false;
            // Waits for ChangeMenuWithRealPlayer, for at most 3 seconds of unpaused time; a pause
            // resets the counter, so the full 3 seconds start again after it.
            while (!startAnimation && safetyBreak < 3f) {
                yield return null;
                safetyBreak += Time.deltaTime;
                if (GamePaused) safetyBreak = 0f;

                if (gameState == GameState.Inactive)
                {
                    yield break;
                }

                // Sound so that it is not heard in the countdown
                if (!boardSound && safetyBreak > 1.2f)
                {
                    audioManager.PlaySoundEffect(SoundEffects.BoardDrop);
                    boardSound = true;
                }

            }

            startAnimation = false;

            gameState = GameState.Countdown;
            
            if (!_App.instance.skipStartingSequence)
            {
                // Step 1 waits 0.5 s and shows countdown graphic 1; step 2 waits 1 s and shows
                // graphic 2. The final wait is 1.25 s minus latency, so with 80 ms of latency it
                // lasts 1.17 s.
                for (int i = 1; i <= 2; i++)
                {
                    yield return new WaitForSeconds(i > 1 ? 1f : 0.5f);

                    if (gameState == GameState.Inactive)
                    {
                        yield break;
                    }

                    CanvasLogicCountdown.instance.SetCountdownGraphic((CountdownState)i);

                    // Only an offline pause holds the countdown; online it keeps running so peers
                    // stay in sync.
                    while (GamePaused && !network.IsOnline)
                    {
                        yield return new WaitForSeconds(1);
                    }
                }
                yield return new WaitForSeconds(1.25f - latencySec);

                while (GamePaused &&!network.IsOnline)
                {
                    yield return new WaitForSeconds(1);
                }
            }
            else
            {
                // With the starting sequence skipped, Go comes after a short 0.1 s delay.
                yield return new WaitForSeconds(0.1f);
            }

            CanvasLogicCountdown.instance.SetCountdownGraphic(CountdownState.Go);
            CanvasLogicCountdown.instance.FadeOut();
            
            gameState = GameState.StartAnimation;


            if (network.IsOnline)
            {
                // Online, every peer's player starts its drive-down locally at the same moment as
                // the local one.
                foreach (var player in AllPlayer.Values)
                {
                    player.StartAnimation_DriveDown();
                }
            }
            else
            {
                playerController.StartAnimation_DriveDown();
            }

            cameraController.StartRushDownRamp();

            if (network.IsOnline)
            {
                // The race clock starts at the drive-down, not at Go on the countdown.
                multiplayerStartTime = Time.time;
            }

            // safetyBreak is reused here as a start timestamp; the wait ends when the owner
            // reports that it finished, or after 3 seconds.
            safetyBreak = Time.time;
            startingAnimationFinished = false;
            while (!startingAnimationFinished && Time.time - safetyBreak < 3f)
            {
                yield return null;
            }
            // Cleared so that the next start waits for a new report instead of reusing this one.
            startingAnimationFinished = false;
            yield break;
        }

        /// <summary>
        /// Swaps the menu snowfall for the in-game one, switches the GUI to in-game and makes
        /// gameplay live.
        /// </summary>
        private IEnumerator SetRemainingStartVariables(GameStartFrom replayState)
        {
            cameraController.StartGame();
            snowFallMenu.SetActive(false);
            snowFallIngame.SetActive(true);
            
            guiManager.ChangeGUIState(GUIState.InGame);
            gameState = GameState.Active;
            yield break;
        }
        public void MultiplayerFinishLineCrossed()
        {
            // Example: a race clock started at 10.0 and a crossing at 95.5 gives a final time of
            // 85.5.
            float myFinalTime = Time.time - multiplayerStartTime;
            print("my finalTime " + myFinalTime);

            playerController.CrossedFinishLine(myFinalTime, false);
            network.RPC_Send_CrossedFinishLine(myFinalTime);
            // The state must be Inactive before SetPodiumPosition runs, because it returns early
            // in any other state.
            gameState = GameState.Inactive;
            SetPodiumPosition();
            guiManager.ChangeGUIState(GUIState.Podium);
            PodiumManagerUI.instance.Activate();
        }

        void SetPodiumPosition()
        {
            if (gameState != GameState.Inactive)
                return;

            // Sorted by finish time from lowest up; entries with a negative time are skipped, so
            // podium slots count only players with a time. For times -1, 40.2 and 38.9, slot 0
            // gets 38.9 and slot 1 gets 40.2.
            List<PlayerController> orderList = AllPlayer.Values.OrderBy(x => x.MultiplayerFinishTime).ToList();
            int podiumIndex = 0;
            for (int i = 0; i < orderList.Count; i++)
            {
                if (orderList[i].MultiplayerFinishTime >= 0)
                {
                    PodiumManagerUI.instance.SetPlayer(podiumIndex, orderList[i].charManager.GetActiveCharIndex(), orderList[i].charManager.GetActiveBoardIndex(), orderList[i].MultiplayerFinishTime);
                    podiumIndex++;
                }
            }
        }

        void SyncSkillResults(int addValue)
        {
            // Sends a GameSparks log event with key SKILL_SET and the given value; a failed
            // response is only logged as a warning.
            new LogEventRequest().SetEventKey("SKILL_SET").SetEventAttribute("SET", addValue).Send((response) => {
                if (response.HasErrors)
                {
                    Debug.LogWarning(response.JSONString);
                }
            });
        }
        #endregion


        // -------------------------------
        // Powerup Methods 
        // -------------------------------
        #region Powerup Methods
        public void SetVisitedSection(float section, float distance)
        {
            // Only records the visit here; UpdateGame marks the section once the run reaches the
            // given distance.
            newSection = true;
            newSectionValue = section;
            tempSectionDistance = distance;
        }

        public void SetDoubleCoin(bool active)
        {
            if (active)
            {
                // Stores the coin count at the moment the powerup starts, so the coins earned
                // during it can be found when it ends.
                achDict[AchVars.coins_tempWithDoubleCoin] = dataManager.GetLevelCoins(Currencies.coins, false);
            }
            else
            {
                // Example: a stored count of 120 and 170 coins at the end adds 50. The total adds
                // up over every double-coin period in one life and is compared with the
                // DoubleDimes target.
                int coinDiff = dataManager.GetLevelCoins(Currencies.coins, false) - achDict[AchVars.coins_tempWithDoubleCoin];
                achDict[AchVars.coins_withDoubleCoin] += coinDiff;
                if (achDict[AchVars.coins_withDoubleCoin] >= achConsDict[AchCons.doubleDimes_coins])
                {
                    achievementManager.CompleteAchievement(AchievementTitle.DoubleDimes, true);
                }
            }
            DoubleCoinActive = active;
            // Every registered coin is told the new state so that it can show or count its doubled
            // value.
            foreach (var coin in AllCoins)
            {
                coin.OnDoubleCoin(active);
            }
        }

        public void SetScoreMultiplierPowerup(bool activate)
        {
            // Passes a score factor of 2 while the powerup is active and 1 otherwise; the in-game
            // display changes color and size value to match.
            dataManager.SetScoreMultiplierPowerup(activate ? 2 : 1);

            if (activate)
            {
                CanvasLogicInGame.instance.SetScoreMultiplierPowerup(_Cn.doubleScoreColor, 100);
            }
            else
            {
                CanvasLogicInGame.instance.SetScoreMultiplierPowerup(Color.white, 80);
            }
        }

        public void CamShake()
        {
            cameraController.Shake();
        }

        #endregion


        // -------------------------------
        // EndGameMethods
        // -------------------------------
        #region EndGameMethods
        public void CoinCollected(int coinValue, bool isExtraCoin, bool primaryCoin)
        {
            // Coins touched during the countdown, drive-down or after death do not count.
            if (gameState != GameState.Active)
            {
                return;
            }

            // A primary coin plays the coin sound unless it is an extra coin; a secondary coin
            // plays the skipass sound and toggles its display group.
            if (primaryCoin)
            {
                if (!isExtraCoin)
                {
                    audioManager.PlaySoundEffect(SoundEffects.CoinSoundEffect);
                }
            }
            else
            {
                audioManager.PlaySoundEffect(SoundEffects.SkipassSoundEffect);
                CanvasLogicInGame.instance.ToggleSecondaryCoinsGroup();
            }

            dataManager.AddToCoins(coinValue, primaryCoin, true);
            // The counter shows the run total for whichever currency was picked up.
            CanvasLogicInGame.instance.SetCoinCount(dataManager.GetLevelCoins(primaryCoin ? Currencies.coins : Currencies.skipass, true), primaryCoin);
        }

        public int GetMyRank()
        {
            // Players are sorted by z from furthest ahead, and the rank is the local player's
            // index plus 1. With z values 80, 65 and 50 and the local player at 65, the rank is 2.
            var orderedPlayers = AllPlayer.Values.OrderByDescending(x => x.transform.position.z).Select((player, index) => (player, index));
            // The local player must be in AllPlayer; otherwise First throws.
            return orderedPlayers.First(i => i.player == playerController).index + 1;
        }

        public Vector3 GetFirstPlayerPos()
        {
            var orderedPlayers = AllPlayer.Values.OrderByDescending(x => x.transform.position.z);
            // AllPlayer must hold at least one player, because First throws on an empty sequence.
            return orderedPlayers.First().transform.position;
        }
        #endregion


        // -------------------------------
        // Global and P2P Methods
        // -------------------------------
        #region Global And P2P Methods
        public void UpdateCharModelAndBoard()
        {
            // update just menu
            CharManager menuCharManager = menuPlayer.GetComponent<CharManager>();
            // The menu copy shows the current character and board selection; its Animator is kept
            // for the menu animations and for pausing.
            menuCharManager.AttachCharModelToContainer(false, (int)characters.SelectedCharacter);
            menuCharManager.AttachBoardModelToContainer((int)boards.SelectedBoard);
            menuPlayerAnim = menuCharManager.GetActiveCharModel().GetComponent<Animator>();

            // update directly playerController
            playerController.charManager.AttachCharModelToContainer(true, (int)characters.SelectedCharacter);
            playerController.charManager.AttachBoardModelToContainer((int)boards.SelectedBoard);
            playerController.SetAnimator(playerController.charManager.GetActiveCharModel().GetComponent<Animator>());
            // The in-game model stays hidden until ChangeMenuWithRealPlayer swaps it in at the
            // start.
            playerController.charManager.SetModelStatus(false);

            // The chosen board sets the score multiplier for the coming runs.
            dataManager.SetBoardMultiplier(boards.SelectedBoard);
        }

        public void OwnerObstacleCollision(ObstacleObject obstacle, bool isFullCollision, GameOverType gameOverType, string tag)
        {
            CamShake();

            // Picks the hit sound from the obstacle tag, matched exactly and case-sensitively; any
            // tag not listed gets the wood sound.
            if (tag.Equals("Car") || tag.Equals("Bus") || tag.Equals("SnowGroomer"))
            {
                audioManager.PlaySoundEffect(SoundEffects.ObjectHitVehicles);
            }
            else if (tag.Equals("Pit"))
            {
                CharName charName = characters.SelectedCharacter;
                // Falls into a pit play a male or female voice, depending on the selected
                // character.
                bool isMale = playerController.charManager.IsMale(charName);
                if (isMale)
                {
                    audioManager.PlaySoundEffect(SoundEffects.ObjectHitAbyssMale);
                }
                else
                {
                    audioManager.PlaySoundEffect(SoundEffects.ObjectHitAbyssFemale);
                }

            }
            else if (tag.Equals("River"))
            {
                audioManager.PlaySoundEffect(SoundEffects.ObjectHitWater);
            }
            else if (tag.Equals("Lorry"))
            {
                audioManager.PlaySoundEffect(SoundEffects.ObjectHitMetal);
            }
            else
            {
                audioManager.PlaySoundEffect(SoundEffects.ObjectHitWood);
            }

            // Online, collisions never end the run, and partial collisions anywhere only shake the
            // camera and play a sound.
            if (network.IsOnline || !isFullCollision)
            {
                return;
            }

            GameOver(gameOverType, true);
        }

        public void GameOver(GameOverType gameOverType, bool waitForFrame)
        {
            // With waitForFrame, only an Active game can end, so several hits in one frame lead to
            // one game over. Without it, the call works in any state, which the quit paths use.
            if (gameState != GameState.Active && waitForFrame)
            {
                return;
            }

            gameState = GameState.Inactive;
            playerController.GameOver(gameOverType);

            // effects
            if (waitForFrame)
            {
                // The deferred path calls GameOver again with waitForFrame false at the end of the
                // frame; that second call sets the state and informs the player again, then plays
                // the effects below.
                StartCoroutine(WaitForFrameGameOver(gameOverType));
            }
            else
            {
                // The menu Animator is turned back on here because PauseGame may have turned it
                // off while paused.
                menuPlayerAnim.enabled = true;
                menuPlayer.SetActive(false);

                audioManager.PlayInGameMusic(false);


                CanvasLogicTutorial ct = CanvasLogicTutorial.instance;
                if (ct != null)
                {
                    ct.ShowTutorial(false, TutorialType.GoodLuck);
                }

                if (gameOverType != GameOverType.Quit)
                {
                    audioManager.PlaySoundEffect(SoundEffects.GameOverSoundEffect);
                }

                if (OnPlayerDeath != null)
                    OnPlayerDeath();
            }

            // reset achievement variables
            achDict[AchVars.coins_tempWithDoubleCoin] = 0;
            achDict[AchVars.coins_withDoubleCoin] = 0;
        }
        private IEnumerator WaitForFrameGameOver(GameOverType gameOverType)
        {
            yield return new WaitForEndOfFrame();
            GameOver(gameOverType, false);

            yield return new WaitForSeconds(1f);
            // One second after death, the revive screen appears if a revive can be bought;
            // otherwise the skipass purchase screen appears.
            if (dataManager.CanPurchaseRevive())
            {
                guiManager.ChangeGUIState(GUIState.Revive);
            }
            else
            {
                guiManager.ChangeGUIState(GUIState.BuySkipasses);
            }

            statisticManager.stats_FailCount++;
            // Compared for equality, so the achievement fires on the exact fail that reaches the
            // target, for example the 50th fail when the target is 50.
            if (statisticManager.stats_FailCount == achConsDict[AchCons.WeAdmitItsAHardGame_fails])
            {
                achievementManager.CompleteAchievement(AchievementTitle.WeAdmitItsAHardGame, true);
            }

        }

        public void TryRevive()
        {
            // A paid revive starts only if it is affordable; the check is made again in the data
            // manager through Revive.
            if (!dataManager.CanPurchaseRevive())
            {
                return;
            }

            StartCoroutine(Revive(false, false));
        }

        public void ReviveFree(bool invincible)
        {
            // When invincible is true, the GUI stays as it is and no revive is charged.
            StartCoroutine(Revive(true, invincible));
        }

        private IEnumerator Revive(bool free, bool invincible)
        {

            if (!invincible)
            {
                guiManager.HideCurrentCanvas();

                dataManager.Revive(free);
            }

            // The generator prepares the track and returns where the player should respawn.
            Vector3 respawnPoint = infiniteObjectGenerator.PrepareForRevive();
            playerController.ResetValues(GameStartFrom.Revive);

            if (OnPlayerRevive != null)
            {
                OnPlayerRevive();
            }

            // The player is lifted 0.5 above the respawn point and put back at z 0.
            respawnPoint.y += 0.5f;
            respawnPoint.z = 0f;
            playerController.transform.position = respawnPoint;

            // The slot comes from the sign of x: x of -3 gives -1, x of 0 gives 0 and any positive
            // x gives 1.
            playerController.SetCurrentSlotPosition((SlotPosition)(respawnPoint.x < 0 ? -1 : (respawnPoint.x > 0 ? 1 : 0)));
            cameraController.SetPlayerAndPosition(GameStartFrom.Revive, SlotPosition.Center);
            yield return new WaitForEndOfFrame();

            StartCoroutine(SlomoAfterReviveAndPause());
            // A real-time wait is used because timeScale has just dropped to 0.05, which would
            // stretch a scaled wait twenty times.
            yield return new WaitForSecondsRealtime(0.1f);
            // GameStartFrom.Start takes the resume path in Co_StartGame, which skips countdown and
            // drive-down.
            StartGame(GameStartFrom.Start);
        }
        public IEnumerator SlomoAfterReviveAndPause()
        {
            // Slomo after revive
            Time.timeScale = 0.05f;
            // Time scale rises by 0.2 per real second, so going from 0.05 to 1 takes about 4.75
            // real seconds before it is clamped to 1.
            while (Time.timeScale < 1f)
            {
                Time.timeScale += 0.2f * Time.unscaledDeltaTime;
                yield return null;
            }
            Time.timeScale = 1f;
        }

        public void RestartGame(bool outGameRestart)
        {
            // A paused game is first unpaused and ended as a quit, without the one-frame delay and
            // in whatever state it is in.
            if (GamePaused)
            {
                if (OnPauseGame != null)
                    OnPauseGame(false);    // update the pause button sprite
                GamePaused = false;
                GameOver(GameOverType.Quit, false);
            }
            ResetGame();
            // A restart from outside the game starts a full new run right away; otherwise only the
            // scene is reset.
            if (outGameRestart)
                StartGame(GameStartFrom.Menu);
        }

        void ResetGame()
        {
            dataManager.ResetValues();
            infiniteObjectGenerator.ResetValues();

            // Player and camera are reset only if they exist.
            if (playerController != null)
            {
                playerController.ResetValues(GameStartFrom.Restart);
            }
            

            if(cameraController != null)
            {
                cameraController.ResetValues(true);
            }

            // Startup objects are shown again only after the generator has been reset.
            infiniteObjectGenerator.ShowStartupObjects();
            infiniteObjectGenerator.ReadyFromReset();

            
            // Puts the scene back to menu form: menu character visible, in-game model hidden, menu
            // snowfall on.
            menuPlayer.SetActive(true);
            playerController.charManager.SetModelStatus(false);
            snowFallMenu.SetActive(true);
            snowFallIngame.SetActive(false);

        }

        public void BackToMainMenu(bool isGame)
        {
            if (GamePaused)
            {
                if (OnPauseGame != null)
                    OnPauseGame(false);
                GamePaused = false;
                GameOver(GameOverType.Quit, false);
            }

            // The scene is reset only when leaving from an actual game.
            if (isGame)
            {
                ResetGame();
                audioManager.PlayCrowd(SoundEffects.CrowdMenu);
            }

            // Leaving while online also ends the session and switches back to single-player
            // content.
            if (network.IsOnline)
            {
                DeactivateMultiplayer(true);
            }
        }

        public void ActivateMultiplayer()
        {
            _App.instance.TogglOnlineContent(true);
        }

        public void DeactivateMultiplayer(bool backToSingleplayer)
        {
            foreach (var p in AllPlayer)
            {
                // Remote player copies are destroyed; the local PlayerController instance is kept.
                if (p.Value != PlayerController.instance)
                {
                    Destroy(p.Value.gameObject);
                }
            }

            // The dictionary is cleared after the loop, so the local entry goes too and is added
            // again when the next session connects.
            AllPlayer.Clear();
            network.EndRTSession();
            network.Reset();

            if (backToSingleplayer)
            {
                _App.instance.TogglOnlineContent(false);
            }
        }
        #endregion

        public IEnumerator ShowTutorial(TutorialType tutType, bool show)
        {
            // Waits to the end of the frame, then makes sure the tutorial canvas is active before
            // it is used.
            yield return new WaitForEndOfFrame();

            // Canvases are indexed by the integer value of GUIState.
            GameObject tutorialCanvas = GUIStateMachine.instance.canvases[(int)GUIState.Tutorial].gameObject;
            if (!tutorialCanvas.activeSelf)
            {
                tutorialCanvas.SetActive(true);
            }

            CanvasLogicTutorial.instance.ShowTutorial(show, tutType);


            if (show)
            {
                // GoodLuck hides itself after 3 seconds; any other tutorial type goes through
                // PauseGame with its type.
                if (tutType == TutorialType.GoodLuck)
                {
                    yield return new WaitForSeconds(3);
                    CanvasLogicTutorial.instance.ShowTutorial(false, tutType);
                }
                else {

                    StartCoroutine(instance.PauseGame(true,false,tutType));
                }
            }

        }

        public IEnumerator PauseGame(bool pause, bool error = false, TutorialType tutType = TutorialType.None)
        {     
            // Unpausing while still in MovingBehindPlayer or Countdown returns to the countdown
            // GUI instead of in-game; an error always shows the error GUI.
            GUIState newState = pause ? GUIState.Pause : GUIState.InGame;

            if (error)
            {
                newState = GUIState.Error;
            }
            else if (!pause)
            {
                if (gameState == GameState.MovingBehindPlayer || gameState == GameState.Countdown)
                {
                    newState = GUIState.Countdown;
                }
            }

            // Online, only the GUI changes: GamePaused, input and timing are left alone, and
            // OnPauseGame is not raised because the method ends here.
            if (network.IsOnline)
            {
                guiManager.ChangeGUIState(newState);
                yield break;
            }
            else
            {
                // TutorialType is this object's property, not the parameter; a normal unpause with
                // no active tutorial eases time back in with slow motion after one frame.
                if (TutorialType == TutorialType.None && !pause)
                {
                    yield return null;
                    // Slomo
                    StartCoroutine(SlomoAfterReviveAndPause());
                }


                // A call made for a tutorial only records its type. The next call without a type,
                // while a tutorial is recorded, only clears it; only calls with no tutorial on
                // either side change the GUI, input, the menu animator and GamePaused.
                if (tutType == TutorialType.None)
                {
                    if (this.TutorialType != TutorialType.None)
                    {
                        this.TutorialType = TutorialType.None;
                    }
                    else
                    {
                        menuPlayerAnim.enabled = !pause;

                        guiManager.ChangeGUIState(newState);

                        inputController.enabled = !pause;

                        this.GamePaused = pause;
                    }

                }
                else
                {
                    this.TutorialType = tutType;
                }
            }

            // Raised for every offline call, including tutorial calls, so listeners can react even
            // when no GUI change happened.
            if (OnPauseGame != null)
                OnPauseGame(pause);
        }

        // -------------------------------
        // RPCMethods
        // -------------------------------
        #region RPC-Methods

        public void RPC_Receive_PlayerMove(int sender, float targetOffset, float unscaledOffset)
        {
            // Moves arriving before the start sequence ends or after the run stops are dropped.
            if (gameState != GameState.Active)
            {
                return;
            }

            PlayerController player;

            // A sender missing from AllPlayer is logged as an error and ignored.
            if (AllPlayer.TryGetValue(sender, out player))
            {
                player.RPC_Receive_PlayerMove(targetOffset, unscaledOffset);
            }
            else
            {
                Debug.LogError("Error with player indices: " + sender);
            }
        }

        public void RPC_Receive_PlayerSlot(int sender, SlotPosition slotPos, int smooth)
        {
            PlayerController player;
            if (AllPlayer.TryGetValue(sender, out player))
            {
                // A smooth value of 0 moves the player to the slot at once; any other value slides
                // it over several frames.
                if (smooth == 0)
                {
                    player.ChangeSlots_Instantly(slotPos);
                }
                else
                {
                    StartCoroutine(player.ChangeSlots_Smooth(slotPos, true));
                }
            }
            else
            {
                Debug.LogError("Error with player indices: " + sender);
            }
        }

        public void RPC_Receive_PlayerJump(int sender, float jumpStartY, float jumpStrength)
        {
            PlayerController player;
            if (AllPlayer.TryGetValue(sender, out player))
            {
                // The jump runs as a coroutine on this manager, using the sender's start height
                // and strength.
                StartCoroutine(player.JumpCoRoutine(jumpStartY, jumpStrength));
            }
            else
            {
                Debug.LogError("Error with player indices: " + sender);
            }
        }

        public void RPC_Receive_PlayerDuck(int sender)
        {
            PlayerController player;
            if (AllPlayer.TryGetValue(sender, out player))
            {
                player.Slide();
            }
            else
            {
                Debug.LogError("Error with player indices: " + sender);
            }
        }

        public void RPC_Receive_StartAccuracy(int sender, float accuracy)
        {
            PlayerController player;
            if (AllPlayer.TryGetValue(sender, out player))
            {
                player.ChangeCountdownAnimation(accuracy);
            }
            else
            {
                Debug.LogError("Error with player indices: " + sender);
            }
        }

        public void RPC_Receive_WeaponPaintgun(int sender)
        {
            Debug.LogWarning("NOT IMPLEMENTED");
        }

        public void RPC_Receive_WeaponSpeedUp(int sender)
        {
            Debug.LogWarning("NOT IMPLEMENTED");
        }

        public void RPC_Receive_CrossedFinishLine(int sender, float finalTime)
        {
            PlayerController player;
            if (AllPlayer.TryGetValue(sender, out player))
            {
                // Records the remote finish; the podium refresh has effect only once the local
                // player has finished and the state is Inactive.
                player.CrossedFinishLine(finalTime, true);
                SetPodiumPosition();
            }
            else
            {
                Debug.LogError("Error with player indices: " + sender);
            }
        }

        #endregion


        //-------------------------------
        // Handling Events 
        //-------------------------------
        #region Handling Events

        #region Lobby events
        public void GSM_OnPlayerConnected(int _peerId, int modelIndex, int boardIndex)
        {
            Debug.Log("GSM| OnPlayerConnected Lobby " + _peerId);

            // The local peer maps to the existing local player; every other peer gets a new player
            // container named by its peer id, with its chosen model and board.
            if (_peerId == network.MyID)
            {
                AllPlayer.Add(_peerId, PlayerController.instance);
            }
            else
            {
                GameObject player = UnityEngine.Object.Instantiate(Characters.instance.playerContainer, Vector3.zero, Quaternion.identity);
                player.name = _peerId.ToString();
                PlayerController playerC = player.GetComponent<PlayerController>();
                playerC.charManager.AttachCharModelToContainer(true, modelIndex);
                playerC.charManager.AttachBoardModelToContainer(boardIndex);
                playerC.SetAnimator(playerC.charManager.GetActiveCharModel().GetComponent<Animator>());
                // Dictionary.Add throws if a peer id arrives twice, so each connection must be
                // reported once.
                AllPlayer.Add(_peerId, playerC);

                PlayerInLobby position = GetLobbyPosition(network.MyID, _peerId);

                LobbyManagerUI.instance.SetPlayerData(position, "Test", 20, 2, (CharName)modelIndex, (BoardName)boardIndex);
                LobbyManagerUI.instance.SetPlayerState(position, PlayerState.waitingForPlayer);
            }

            // Once every player in the session is connected, a match start is sent.
            if (AllPlayer.Count >= GameSparksManager.Instance.GetSessionInfo().GetPlayerList().Count)
            {
                network.SERVER_Send_MatchStart();
            }
        }

        public void GSM_OnOpponentDisconnected(int _peerId)
        {
            // The player is destroyed and removed only if it was registered; the lobby slot is
            // cleared in either case.
            if (AllPlayer.ContainsKey(_peerId))
            {
                UnityEngine.Object.Destroy(AllPlayer[_peerId].gameObject);
                AllPlayer.Remove(_peerId);
            }

            PlayerInLobby position = GetLobbyPosition(network.MyID, _peerId);

            LobbyManagerUI.instance.DeactivatePlayer(position);
            LobbyManagerUI.instance.SetPlayerState(position, PlayerState.lookingForPlayer);
        }

        private PlayerInLobby GetLobbyPosition(int myId, int otherId)
        {
            // With ids 1 to 3: as peer 1, peer 2 is left; as peer 2, peer 1 is left; as peer 3,
            // peer 1 is left. Every other pair is right.
            if ((myId == 1 && otherId == 2) || (myId == 2 && otherId == 1) || (myId == 3 && otherId == 1))
            {
                return PlayerInLobby.left;
            }
            else
            {
                return PlayerInLobby.right;
            }
        }
        #endregion


        #region Other events

        public void CalculateTimeDelta_StartOfGame(long localTime, long serverTime)
        {
            // localTime is the echoed send time in Unix milliseconds, so the round trip is now
            // minus that time. Sent at t and received at t+160 gives a round trip of 160 and a
            // latency of 80.
            roundTrip = (int)((long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds - localTime);
            latency = roundTrip / 2;
            print("latency: " + latency);

            // The synced clock is reported back after latency is stored, so the countdown can use
            // it.
            network.SERVER_Send_SyncedClock();
        }

        // only needed for performance analytics
        public void SendRTData(int _opcode, GameSparksRT.DeliveryIntent _intent, RTData _data, int[] _targetPeers)
        {
            // Each overload forwards to the GameSparks RT session and keeps the returned size as
            // the last packet sent.
            packetSize_sent = GameSparksManager.Instance.GetRTSession().SendData(_opcode, _intent, _data, _targetPeers);
        }

        public void SendRTData(int _opcode, GameSparksRT.DeliveryIntent _intent, RTData _data)
        {
            packetSize_sent = GameSparksManager.Instance.GetRTSession().SendData(_opcode, _intent, _data, new int[0]);
        }

        public void SendRTData(int _opcode, GameSparksRT.DeliveryIntent _intent)
        {
            packetSize_sent = GameSparksManager.Instance.GetRTSession().SendData(_opcode, _intent, null, new int[0]);
        }

        // Send unstructured byteArrays 
        public void SendRTData(int _opcode, GameSparksRT.DeliveryIntent _intent, ArraySegment<byte> unstructuredData)
        {
            // Raw bytes go through SendBytes instead of structured RTData.
            packetSize_sent = GameSparksManager.Instance.GetRTSession().SendBytes(_opcode, _intent, unstructuredData, new int[0]);
        }

        public void PacketReceived(int _packetSize)
        {
            packetSize_incoming = _packetSize;
        }

        // Not in use yet.
        public void OnOpponentConnected(int _peerId)
        {
        }

        #endregion
        #endregion


        //-------------------------------
        // Debug
        //-------------------------------
        #region Debug
        public void SwitchGodmode()
        {
            // Flips the debug flag and shows its new value in a notification.
            godMode = !godMode;
            CanvasLogicNotification.instance.ShowNotificationPanel("GodMode: " + godMode);
        }

        public void SetGodmode(bool active)
        {
            godMode = active;
        }

        #endregion
    }
}
