/*
 * Drives one rider of an endless downhill run. Each tick it first advances a reference distance at
 * the base speed, then advances the rider's own distance with a catch-up factor toward
 * TargetOffsetDist, then places the rider: vertically by a jump parabola and downward raycasts
 * onto platforms, and horizontally toward the target lane. On the owner instance the forward step
 * goes to InfiniteObjectGenerator.MoveObjects, so the world moves past the rider; other instances
 * only set their z to their distance gap from the owner. Jump, Slide and ChangeSlots mostly set
 * flags, targets and jump parameters, which PlayerPositionUpdate turns into movement in later
 * steps. Achievement progress in achDict is checked against thresholds that Start loads into
 * achConsDict, and SetAnimator must supply the animator before any countdown, start or reset call.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using InfiniteRunner.InfiniteObjects;
using InfiniteRunner.InfiniteGenerator;
using InfiniteRunner.Game;
using InfiniteRunner.Game.GUI;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Collections.Generic;
using System;

namespace InfiniteRunner.Player
{
    /// <summary>
    /// Controls player movement. Also handles Several triggers, particle effects and other events related to the player.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(CapsuleCollider))]
    [RequireComponent(typeof(PowerUpManager))]
    [RequireComponent(typeof(Momentum))]
    public class PlayerController : MonoBehaviour {
        /// <summary>
        /// The first controller to run Awake stores itself here and becomes the owner. Every later
        /// controller is a remote rider and reads instance.TotalMoveDistance to place itself
        /// relative to the owner.
        /// </summary>
        public static PlayerController instance;
        /// <summary>
        /// Emission is switched on when a grind starts on the ground, and switched off on a jump,
        /// on a fall, on pause and on quitting while over a grind.
        /// </summary>
        public ParticleSystem grindSparkles;

        [HideInInspector]
        public DistanceValueList forwardSpeeds; //stores the distance values for forward speed
        [HideInInspector]
        public float minForwardSpeed;           //Min Forward Speed -> first value in the forwardSpeeds lists
        [HideInInspector]
        public float maxForwardSpeed;           //Max Forward Speed -> last value in the forwardSpeeds lists

        /// <summary>
        /// Recomputed in PlayerSpeedUpdate only while no lane change is in progress, so it stays
        /// fixed for a whole move. It is 9 at minimum speed and 12 at maximum; at half speed it is
        /// 10.5, and 8.4 after the 0.8 halfpipe factor.
        /// </summary>
        private float horizontalSpeed;          //the speed for the player to change lanes. It affects the time needed to go from one lane to the other             
        /// <summary>
        /// These four defaults are captured in Start before any slide. Slide halves them and
        /// SlideEnding writes them back, so they must hold the standing shape.
        /// </summary>
        private float innerColliderHeightDefault;
        private float innerColliderCenterYDefault;
        private Vector3 magnetColliderCenterDefault;
        private Vector3 magnetColliderSizeDefault;

        //control flags
        private bool isJumping;                 //true when the character is jumping, ignoring the lane changing animations
        /// <summary>
        /// PlayerPositionUpdate clears this as soon as JumpDeltaY turns negative. The landing check
        /// needs !isJumping || !isJumpPending, so the rider is not snapped to the ground while
        /// still rising.
        /// </summary>
        private bool isJumpPending;             //true at the start of a jump and falls when reaching the apex
        /// <summary>
        /// Set by Jump when it is pressed in the air. ResetJumpOnLand clears it after 0.35 s, and
        /// Slide and ChangeSlots_Smooth clear it at once; if it is still set on landing, a new jump
        /// starts from the landing height.
        /// </summary>
        private bool jumpOnLand;                //true when the player wants to jump instantly on land
        [HideInInspector]
        public bool IsSlideEnding;
        /// <summary>
        /// Becomes true when a grind starts and false when the rider leaves the grind surface. The
        /// distance covered in between is added to distance_onGrind.
        /// </summary>
        private bool isGrinding;                //true when character is grinding, helps count the grind
        /// <summary>
        /// The three update methods return at once while this is false. StartGame sets it; a pit,
        /// CrossedFinishLine, pause from StartAnimation on, and GameOver or the Inactive state
        /// while grounded clear it.
        /// </summary>
        private bool isPlayerActive;            //true if he's not game over yet
        /// <summary>
        /// Written only by PlayerPositionUpdate: true when the downward ray finds a surface the
        /// rider snaps onto, false in the not-grounded branch. InAir returns its negation.
        /// </summary>
        private bool onGround;                  //true if the collider's height is less than a certain value. It won't jump or slide if it's false

        //platform objects
        private Transform prevHitTransform;     //stores references to the prev platform. If a new one is read, the old is deleted
        private PlatformObject platformObject;  //the platform where the character is stepping over during raycast hits

        //routines references
        private Coroutine jumpLandRoutine;
        /// <summary>
        /// Holds the DoSlide routine while a slide runs. StopSlide sets it to null, and GamePaused
        /// restarts it on resume.
        /// </summary>
        private Coroutine slideRoutine;

        //structs containing data for the current coroutine
        private CoroutineData slideData;

        //object references
        private Transform thisTransform;
        /// <summary>
        /// Its height and center y are halved during a slide and restored by SlideEnding. Its
        /// height also sizes the raycast origins in PlayerPositionUpdate.
        /// </summary>
        private CapsuleCollider thisInnerCapsuleCollider;
        /// <summary>
        /// Set in the inspector; Start reads its center and size, so it must be assigned. A slide
        /// halves its y extent unless CoinMagnet is active.
        /// </summary>
        public BoxCollider thisMagnetBoxCollider;
        /// <summary>
        /// Its GameObject is switched on when CoinMagnet activates and off when it deactivates.
        /// </summary>
        public BoxCollider thisExtraMagnetBoxCollider;
        private CameraController cameraController;
        private InfiniteObjectGenerator infiniteObjectGenerator;
        private GameManager gameManager;
        private DataManager dataManager;
        private AudioManager audioManager;
        private AchievementManager achievementManager;
        private StatisticManager statisticManager;
        private Characters characters;

        /// <summary>
        /// Supplied by SetAnimator. ResetAnimation, ChangeCountdownAnimation, StartGame, the jump
        /// and grind code and GamePaused use it without a null check.
        /// </summary>
        private Animator m_Animator;    //the only reference from this list not present on the Awake

        // Momentum
        private float momentumStartTime;
        /// <summary>
        /// Only remote riders write this: it records the distance at which a remote rider, ahead of
        /// the owner and on the ground, last passed another _Cn.momentumInterval.
        /// </summary>
        private float lastMomentumMoveDist;

        /// <summary>
        /// This rider's forward distance for the run. It drives the speed lookup, the remote z
        /// placement and the distance-based achievements.
        /// </summary>
        public float TotalMoveDistance { get; private set; }
        /// <summary>
        /// Both references advance at the looked-up speed times ExtraSpeedMultiplier, without the
        /// catch-up factor; Normal uses scaled time and Unscaled uses unscaled time. The gap
        /// between TotalMoveDistance and Normal is the rider's current boost offset.
        /// </summary>
        public float TotalMoveDistReference_Normal { get; private set; }
        public float TotalMoveDistReference_Unscaled { get; private set; }
        /// <summary>
        /// Its integer value times _Cn.slotDistance is the lane's x position. ChangeSlots keeps it
        /// within -1..1 unless an extra lane is found beside the rider.
        /// </summary>
        public SlotPosition CurrentSlotPosition { get; private set; }
        /// <summary>
        /// The x the rider moves toward; PlayerPositionUpdate closes the gap at up to
        /// horizontalSpeed per second.
        /// </summary>
        public float NextHorizontalPosition { get; private set; }
        [field: HideInInspector]
        public bool IsSliding { get; private set; }
        private PowerUpManager thisPowerUpManager;
        public CharManager charManager { get; private set; }
        /// <summary>
        /// Set once in Awake. Sound, camera, world movement, pause handling and every outgoing RPC
        /// are limited to the owner.
        /// </summary>
        public bool IsOwner { get; private set; }
        /// <summary>
        /// The vertical change applied in the current jump step; it is negative while descending.
        /// It is cleared to 0 on landing, and the grind start and step-up checks read it.
        /// </summary>
        public float JumpDeltaY { get; private set; }

        // achievement thresholds
        private enum AchCons {
            /// <summary>
            /// Thresholds: Start copies each from the quantity of the matching achievement. They
            /// are zero until Start has run.
            /// </summary>
            stayInTrack_distance,
            grindMaster_distance,
            whoNeedsPowerUpsAnyway_distance,
            hangtime_jumps,
            moneyMagnet_coins,
            doubleUp_powerUps,
            angelic_powerUps,
            magnetic_powerUps,
            aintNobodyGotTimeForThat_powerUps,
            powerups_powerUps
        };

        // achievement progress
        private enum AchVars {
            /// <summary>
            /// Per-run progress. Most entries are 0/1 flags; entries ending in Run survive a reset
            /// from the menu, and the temp entries hold a distance or coin count taken when
            /// something started, to be subtracted later.
            /// </summary>
            jump_ramp,          jump_ramp_count,  jump_halfpipe,  jump_rampBeginLeft,  jump_rampBeginRight,  jump_beginHigh,  jump_rampFromHigh,  jump_busBeginLeft,  jump_busBeginRight,
            landed_onTreeNow,		landed_onBusNow,		landed_onLorryNow,		landed_onGondolaNow,		landed_onCarNow,
            landed_onLorryRun,		landed_onGondolaRun,		landed_onCarRun,
            recently_used_ramp,		recently_used_halfpipe,		recently_jump_downFromHigh,
            grind_beginLeft,		grind_endLeft,		grind_beginRight,		grind_endRight,		grind_jumped,
            powerups_invincibility,		powerups_doubleCoin,		powerups_coinMagnet,		powerups_scoreMultiplier,
            coins_tempWithCoinMagnet,		coins_withCoinMagnet,
            distance_withoutPowerUps,		distance_tempSlotChange,		distance_tempOnGrind,		distance_onGrind
        };

        /// <summary>
        /// Stored in the animator's "Crash" int by ObstacleCollision; the int values must match the
        /// animator's transitions.
        /// </summary>
        protected enum MyAnimationCrashs {
            None = 0,
            Cam = 1,
            Pfosten = 2,
            Wall = 3,
            Fall_1 = 4,
            Fall_2 = 5,
            Fall_3 = 6
        }

        /// <summary>
        /// Stored in the "Grind" int. The random pick uses Random.Range(int, int) with the
        /// exclusive upper bound 7, the count of names, so it gives 1..6, or 5..6 after a _360
        /// jump.
        /// </summary>
        protected enum MyAnimationGrinds {
            None = 0,
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4,
            Five = 5,
            Six = 6
        }

        /// <summary>
        /// Stored in the "Jump" int by JumpCoRoutine. ChangeSlots_Smooth plays lane-change triggers
        /// only while this value is below _360.
        /// </summary>
        protected enum MyAnimationJumps {
            None = 0,
            Olli = 1,
            Indy = 2,
            _360 = 3,
            Roll1 = 4,
            Roll2 = 5,
            Roll3 = 6,
            Roll4 = 7,
            Ramp1 = 8,
            Ramp2 = 9,
            Ramp3 = 10
        }

        /// <summary>
        /// StartAnimationTrigger passes each name through ToString as the trigger name, so the
        /// names must match the animator's trigger parameters exactly.
        /// </summary>
        protected enum MyAnimationTriggers {
            Left_Trigger = 0,
            Right_Trigger = 1,
            Jump_Trigger = 2,
            Land_Trigger = 3,
            Duck_Trigger = 4,
            Duck_End_Trigger = 5,
            Stumble_Trigger = 6,
            SnowGun_Trigger = 7,
            Device_Trigger = 8,
            Grind_Trigger = 9,
            Fall_Trigger = 10,
            Crash_Trigger = 11,
            Start_Trigger = 12
        }

        /// <summary>
        /// Every threshold starts at 0 and is overwritten in Start. Until then, an == check against
        /// a counter at 0 would match.
        /// </summary>
        private Dictionary<AchCons, int> achConsDict = new Dictionary<AchCons, int>() {
            { AchCons.stayInTrack_distance, 0 },
            { AchCons.grindMaster_distance, 0 },
            { AchCons.whoNeedsPowerUpsAnyway_distance, 0 },
            { AchCons.hangtime_jumps, 0 },
            { AchCons.moneyMagnet_coins, 0 },
            { AchCons.doubleUp_powerUps, 0 },
            { AchCons.angelic_powerUps, 0 },
            { AchCons.magnetic_powerUps, 0 },
            { AchCons.aintNobodyGotTimeForThat_powerUps, 0 },
            { AchCons.powerups_powerUps, 0 }
        };

        /// <summary>
        /// All counters start at 0. ResetValues decides which ones survive a reset from the menu.
        /// </summary>
        private Dictionary<AchVars, int> achDict = new Dictionary<AchVars, int>() {
            { AchVars.jump_ramp, 0 },
            { AchVars.jump_ramp_count, 0 },
            { AchVars.jump_halfpipe, 0 },
            { AchVars.jump_rampBeginLeft, 0 },
            { AchVars.jump_rampBeginRight, 0 },
            { AchVars.jump_beginHigh, 0 },
            { AchVars.jump_rampFromHigh, 0 },
            { AchVars.jump_busBeginLeft, 0 },
            { AchVars.jump_busBeginRight, 0 },
            { AchVars.landed_onTreeNow, 0 },
            { AchVars.landed_onBusNow, 0 },
            { AchVars.landed_onLorryNow, 0 },
            { AchVars.landed_onGondolaNow, 0 },
            { AchVars.landed_onCarNow, 0 },
            { AchVars.landed_onLorryRun, 0 },
            { AchVars.landed_onGondolaRun, 0 },
            { AchVars.landed_onCarRun, 0 },
            { AchVars.powerups_invincibility, 0 },
            { AchVars.powerups_doubleCoin, 0 },
            { AchVars.powerups_coinMagnet, 0 },
            { AchVars.powerups_scoreMultiplier, 0 },
            { AchVars.coins_withCoinMagnet, 0 },
            { AchVars.distance_onGrind, 0 },
            { AchVars.recently_used_ramp, 0 },
            { AchVars.recently_used_halfpipe, 0 },
            { AchVars.recently_jump_downFromHigh, 0 },
            { AchVars.grind_beginLeft, 0 },
            { AchVars.grind_endLeft, 0 },
            { AchVars.grind_beginRight, 0 },
            { AchVars.grind_endRight, 0 },
            { AchVars.grind_jumped, 0 },
            { AchVars.distance_tempOnGrind, 0 },
            { AchVars.distance_tempSlotChange, 0 },
            { AchVars.coins_tempWithCoinMagnet, 0 },
            { AchVars.distance_withoutPowerUps, 0 }
        };

        #region Multiplayer Variables
        /// <summary>
        /// The owner sends its offset and slot when more than one second has passed since this
        /// time.
        /// </summary>
        float lastSyncTime_Send;
        float syncDelay_ReceivePos;
        float syncDelay_ReceiveSpeed;

        /// <summary>
        /// On the owner this is recomputed each speed step as the Normal reference minus the
        /// Unscaled reference. A remote rider adds the received value to its own Unscaled reference
        /// to rebuild the owner's scaled reference.
        /// </summary>
        float _unscaledOffset;
        float _targetOffsetDist;
        /// <summary>
        /// Every assignment, including each += from boosts and collisions, sends an RPC when online
        /// and owner. A remote rider takes the value from RPC_Receive_PlayerMove, and its own
        /// writes send nothing.
        /// </summary>
        public float TargetOffsetDist {  // changing this will effect the player forward speed temporarily
            get { return _targetOffsetDist; } 
             set { 
                _targetOffsetDist = value;
                if(GameManager.network.IsOnline  && IsOwner) {
                    GameManager.network.RPC_Send_PlayerMove(_targetOffsetDist, _unscaledOffset);
                }
            }
        }

        /// <summary>
        /// It stays at -1 until CrossedFinishLine stores the finishing time; ResetValues sets it
        /// back to -1.
        /// </summary>
        public float MultiplayerFinishTime { get; private set; }
        #endregion

        /// <summary>
        /// Runs before Start and OnEnable, so IsOwner is known by the time OnEnable decides whether
        /// to subscribe to pause.
        /// </summary>
        private void Awake() {
            if( instance == null ) {
                instance = this;
                IsOwner = true;
            } else {
                IsOwner = false;
            }

            charManager = GetComponent<CharManager>();
            // LaneChanged takes a new StayInTrack snapshot each time PlayerPositionUpdate raises
            // the event on reaching a lane.
            OnLaneChanged += LaneChanged;
        }

        public delegate void GenericHandler();
        public event GenericHandler OnLaneChanged;

        /// <summary>
        /// Caches the manager singletons, so their Awake must have run before this. It then
        /// captures the collider defaults, corrects the rigidbody setup, loads the speed range,
        /// resets from the menu and reads the thresholds, in that order.
        /// </summary>
        public void Start() {
            thisTransform = transform;
            thisPowerUpManager = GetComponent<PowerUpManager>();

            cameraController = CameraController.instance;
            infiniteObjectGenerator = InfiniteObjectGenerator.instance;
            gameManager = GameManager.instance;
            audioManager = AudioManager.instance;
            achievementManager = AchievementManager.instance;
            dataManager = DataManager.instance;
            statisticManager = StatisticManager.instance;
            characters = Characters.instance;
            thisInnerCapsuleCollider = GetComponent<CapsuleCollider>();
            // These defaults are taken before any slide can change the colliders. SlideEnding and
            // Slide compute every later size from them.
            innerColliderHeightDefault = thisInnerCapsuleCollider.height;
            innerColliderCenterYDefault = thisInnerCapsuleCollider.center.y;
            magnetColliderCenterDefault = thisMagnetBoxCollider.center;
            magnetColliderSizeDefault = thisMagnetBoxCollider.size;

            slideData = new CoroutineData();

            // Movement is applied through the transform, so the body is forced to be kinematic,
            // gravity-free and fully frozen. Each wrong setting is logged and corrected.
            Rigidbody rigid = GetComponent<Rigidbody>();
            if(rigid != null) {
                if(rigid.useGravity) {
                    Debug.LogError("The rigidbody no longer needs to use gravity. Disabling.");
                    rigid.useGravity = false;
                }
                if(rigid.isKinematic == false) {
                    Debug.LogError("The rigidbody should be kinematic. Enabling.");
                    rigid.isKinematic = true;
                }
                if(rigid.constraints != (RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation)) {
                    Debug.LogError("The rigidbody should freeze all constraints. The PlayerController will take care of the physics.");
                    rigid.constraints = (RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation);
                }
            }

            // Init must come before GetMinMaxValue, and both must come before ResetValues or any
            // speed lookup, because those read minForwardSpeed and maxForwardSpeed.
            forwardSpeeds.Init();
            forwardSpeeds.GetMinMaxValue(out minForwardSpeed, out maxForwardSpeed);

            // Needs thisTransform and cameraController, which are set above. A reset from the menu
            // leaves the lane, distances and animations as they are.
            ResetValues(GameStartFrom.Menu);

            // Threshold reads follow ResetValues. The counters compared against them stay 0 until
            // play begins.
            achConsDict[AchCons.stayInTrack_distance] = achievementManager.GetAchievement(AchievementTitle.StayInTrack).quantity;
            achConsDict[AchCons.grindMaster_distance] = achievementManager.GetAchievement(AchievementTitle.GrindMaster).quantity;
            achConsDict[AchCons.whoNeedsPowerUpsAnyway_distance] = achievementManager.GetAchievement(AchievementTitle.WhoNeedsPowerUpsAnyway).quantity;
            achConsDict[AchCons.hangtime_jumps] = achievementManager.GetAchievement(AchievementTitle.Hangtime).quantity;
            achConsDict[AchCons.moneyMagnet_coins] = achievementManager.GetAchievement(AchievementTitle.MoneyMagnet).quantity;
            achConsDict[AchCons.doubleUp_powerUps] = achievementManager.GetAchievement(AchievementTitle.DoubleUp).quantity;
            achConsDict[AchCons.angelic_powerUps] = achievementManager.GetAchievement(AchievementTitle.Angelic).quantity;
            achConsDict[AchCons.magnetic_powerUps] = achievementManager.GetAchievement(AchievementTitle.Magnetic).quantity;
            achConsDict[AchCons.powerups_powerUps] = achievementManager.GetAchievement(AchievementTitle.Powerups).quantity;
            achConsDict[AchCons.aintNobodyGotTimeForThat_powerUps] = achievementManager.GetAchievement(AchievementTitle.AintNobodyGotTimeForThat).quantity;
        }

        void OnEnable() {
            // IsOwner was set in Awake, which precedes OnEnable, so only the owner follows pause
            // events; OnDisable removes the same handler under the same test.
            if(IsOwner) {
                GameManager.instance.OnPauseGame += GamePaused;
            }
        }

        void OnDisable() {
            if(IsOwner) {
                GameManager.instance.OnPauseGame -= GamePaused;
            }
        }

        /// <summary>
        /// Must be called before any countdown, game start or reset call, because those use
        /// m_Animator without checking it.
        /// </summary>
        public void SetAnimator(Animator animator)
        {
            m_Animator = animator;
        }
        /// <summary>
        /// Zeroes all per-jump and per-landing state, takes a new StayInTrack snapshot, makes the
        /// rider inactive and moves it to the origin. Only a reset other than from the menu also
        /// recenters the lane, clears the distances, resets forwardSpeeds, clears the run-long
        /// counters and powerup flags, and plays the reset animation.
        /// </summary>
        public void ResetValues(GameStartFrom replayState) {
            // Iterates over a copied key list, so values can be written during the loop. The
            // thirteen listed keys are the ones kept when starting from the menu.
            foreach(AchVars ind in achDict.Keys.ToList()) {
                if( ! ind.Equals(AchVars.landed_onLorryRun)
                    && ! ind.Equals(AchVars.landed_onGondolaRun)
                    && ! ind.Equals(AchVars.landed_onCarRun)
                    && ! ind.Equals(AchVars.powerups_invincibility)
                    && ! ind.Equals(AchVars.powerups_doubleCoin)
                    && ! ind.Equals(AchVars.powerups_coinMagnet)
                    && ! ind.Equals(AchVars.powerups_scoreMultiplier)
                    && ! ind.Equals(AchVars.coins_tempWithCoinMagnet)
                    && ! ind.Equals(AchVars.coins_withCoinMagnet)
                    && ! ind.Equals(AchVars.distance_withoutPowerUps)
                    && ! ind.Equals(AchVars.distance_tempOnGrind)
                    && ! ind.Equals(AchVars.distance_onGrind)
                    && ! ind.Equals(AchVars.jump_ramp_count)
                  )
                {
                    achDict[ind] = 0;
                }
            }
            // StayInTrack counts from this distance. A reset other than from the menu sets it to 0
            // again below, once the distance itself is 0.
            achDict[AchVars.distance_tempSlotChange] = (int)TotalMoveDistance;
            
            isPlayerActive = false;
            if(m_Animator != null) m_Animator.enabled = true;
            // startAccuracy starts each countdown at 0. lastTouchedChangeTime at -1 makes the
            // first UpdateCountdownLogic call take a fresh timestamp.
            startAccuracy = 0f;
            lastTouchedChangeTime = -1;
            MultiplayerFinishTime = -1;

            isJumping = false;
            isJumpPending = false;
            IsSliding = false;
            isGrinding = false;
            onGround = true;
            prevHitTransform = null;
            wasOnSnow = false;
            // Position and surface state are reset before the snow effects are switched off, so
            // the next update starts grounded at the origin.
            cameraController.steadyHeight = true;
            thisTransform.position = Vector3.zero;
            setSnowEffects(false);

            if(replayState != GameStartFrom.Menu) {
                CurrentSlotPosition = SlotPosition.Center;
                NextHorizontalPosition = (int)CurrentSlotPosition * _Cn.slotDistance;
                TotalMoveDistance = 0f;
                achDict[AchVars.distance_tempSlotChange] = 0;
                TotalMoveDistReference_Normal = 0f;
                TotalMoveDistReference_Unscaled = 0f;
                // Goes through the TargetOffsetDist setter, so an online owner also sends the zero
                // offset to the other players.
                TargetOffsetDist = 0f; _unscaledOffset = 0f;
                forwardSpeeds.ResetValues();

                achDict[AchVars.landed_onLorryRun] = 0;
                achDict[AchVars.landed_onGondolaRun] = 0;
                achDict[AchVars.landed_onCarRun] = 0;
                achDict[AchVars.powerups_invincibility] = 0;
                achDict[AchVars.powerups_doubleCoin] = 0;
                achDict[AchVars.powerups_coinMagnet] = 0;
                achDict[AchVars.powerups_scoreMultiplier] = 0;
                achDict[AchVars.coins_tempWithCoinMagnet] = 0;
                achDict[AchVars.coins_withCoinMagnet] = 0;
                achDict[AchVars.distance_withoutPowerUps] = 0;
                achDict[AchVars.distance_tempOnGrind] = 0;
                achDict[AchVars.distance_onGrind] = 0;
                achDict[AchVars.jump_ramp_count] = 0;
                // One flag per powerup type apart from one enum entry, which gives the four slots
                // that ActivatePowerUp fills.
                usedPowerUps = new bool[Enum.GetValues(typeof(PowerUpTypes)).Length - 1];
            }

            if(replayState != GameStartFrom.Menu) {
                ResetAnimation(replayState);
            }
        }

        /// <summary>
        /// SetAnimatorInt writes only while the game state is Active, so outside play these three
        /// clears have no effect. Only the state played on the next line changes the pose.
        /// </summary>
        public void ResetAnimation(GameStartFrom replayState) {
            SetAnimatorInt("Jump", 0);
            SetAnimatorInt("Grind", 0);
            SetAnimatorInt("Crash", 0);
            // StopSlide(true) skips the Duck_End trigger and starts SlideEnding with no wait, so
            // the collider is back to full size at once.
            if(slideRoutine != null) StopCoroutine(slideRoutine);
            if(m_Animator.gameObject.activeSelf) {
                StopSlide(true);
                // The pose depends on where the run starts: Straight from the menu, Pull_TooLow on
                // a restart; any other start value plays nothing here.
                if(replayState == GameStartFrom.Menu) m_Animator.Play("Straight", -1, 0f);
                else if(replayState == GameStartFrom.Restart) m_Animator.Play("Pull_TooLow", -1, 0f);
            }
        }

        /// <summary>
        /// Countdown accuracy, held in 0..1. Holding the touch raises it; releasing lets it fall.
        /// </summary>
        float startAccuracy;
        float lastAccuracy;

        bool lastTouched = false;
        
        float lastTouchedChangeTime = -1;

        /// <summary>
        /// Called each frame of the countdown. The rise rate is (1+t)^3 × 0.5 per second, where t
        /// is the time since the touch began: 0.5/s at first and 4/s after 1 s. Releasing drains at
        /// (1+t)^2 × 0.25 per second, 1/s after 1 s. The value goes to the camera, the rider and
        /// the slider.
        /// </summary>
        public void UpdateCountdownLogic(bool isTouched) {
            if(isTouched) {
                // A new timestamp is taken when the touch state flips, or on the first call after
                // a reset, when the stamp is -1.
                if(lastTouched == false || lastTouchedChangeTime <= 0) {
                    lastTouchedChangeTime = Time.time;
                }
                float timeSinceTouch = Time.time - lastTouchedChangeTime; // always > 0
                startAccuracy = Mathf.Min(startAccuracy 
                        + Mathf.Pow(1 + timeSinceTouch, 3) * Time.deltaTime * 0.5f,
                    1);
            }
            else {
                if(lastTouched == true || lastTouchedChangeTime <= 0) {
                    lastTouchedChangeTime = Time.time;
                }
                float timeSinceNotTouch = Time.time - lastTouchedChangeTime; // always > 0
                startAccuracy = Mathf.Max(startAccuracy
                        - Mathf.Pow(1 + timeSinceNotTouch, 2) * Time.deltaTime * 0.25f,
                    0);
            }
            lastTouched = isTouched;
            cameraController.ThisAnimator.SetFloat("StartAccuracy", startAccuracy);
            ChangeCountdownAnimation(startAccuracy);

            // notify is true when the value crosses or touches 0.9 or 0.7 in either direction.
            // Only then is the slider told to signal, and an online owner sends the accuracy to
            // the other players.
            bool notify = false;
            if((lastAccuracy >= 0.9f && startAccuracy <= 0.9f) 
                || (lastAccuracy <= 0.9f && startAccuracy >= 0.9f)
                || (lastAccuracy >= 0.7f && startAccuracy <= 0.7f)
                    || (lastAccuracy <= 0.7f && startAccuracy >= 0.7f))
            {
                notify = true;
            }
            CanvasLogicCountdown.instance.SetAccuracySliderValue(startAccuracy, notify);
            if(GameManager.network.IsOnline && IsOwner && notify) {
                GameManager.network.RPC_Send_PlayerStartAccuracy(startAccuracy);
            }
            lastAccuracy = startAccuracy;
        }

        /// <summary> start animation for speed of coundown animation </summary>
        public void ChangeCountdownAnimation(float accuracy) {
            // Sets the same float on the rider's animator that UpdateCountdownLogic sets on the
            // camera's animator.
            m_Animator.SetFloat("StartAccuracy", accuracy);            
        }

        public void StartAnimation_DriveDown() {
            // Goes through StartAnimationTrigger, so nothing happens while the game state is
            // Inactive.
            StartAnimationTrigger(MyAnimationTriggers.Start_Trigger, false);
        }

        public void StartGame()
        {
            // From here on the update methods run. Only the owner clears the accuracy display; a
            // remote rider's animator keeps its last received accuracy.
            isPlayerActive = true;
            setSnowEffects(true);
            if(IsOwner) {
                m_Animator.SetFloat("StartAccuracy", 0);
                CanvasLogicCountdown.instance.SetAccuracySliderValue(0,true);
            }
        }

        // Update the player animations and important values
        private void PlayerPositionUpdate(float deltaTime) {
            // Runs once per tick after the speed update. It applies the jump arc, finds the ground
            // below with a downward ray, handles grind, halfpipe, ramp, landing, crash and fall,
            // then moves toward the target lane and checks distance achievements and snow effects.
            // A missing ray hit is treated as a pit.
            if(!isPlayerActive || m_Animator == null)
                return;

            bool isOnSnow = true;
            if(isJumping) {
                isOnSnow = false;
                jumpCurTime += deltaTime;
                float jumpPercentage = jumpCurTime / jumpDuration; // 0f to 1f
                float riseFactor = jumpIsDrop ? 0 : 1; 
                // The arc is (-(2p - r)^2 + r) × height × strength, where p runs 0..1 over
                // jumpDuration. For a jump (r = 1), p = 0 gives 0, p = 0.5 gives the full height,
                // and p = 1 gives 0 again. For a drop (r = 0) it only falls: -1× the height at p =
                // 0.5 and -4× at p = 1.
                float addY = (-Mathf.Pow(2f * jumpPercentage - riseFactor, 2f) // want value between -1 and 0
                            + riseFactor) * (_Cn.jumpNormalHeight * jumpStrengthMultiplier); // scale

                if(IsSliding && !jumpIsDrop) {
                    // reduce jump height if sliding after jump
                    float slideJumpPercentage = (jumpCurTime - airSlideStartTime) / jumpDuration;
                    // After an air slide the rider follows a steeper curve measured from the
                    // slide's start: -(4q)^2 × height, where q is the time since the slide began
                    // divided by jumpDuration. At q = 0.25 this is one full jump height below the
                    // slide's start height. Taking the lower of the two curves only ever pulls the
                    // rider down.
                    float newAddY = -Mathf.Pow(4f * slideJumpPercentage, 2f) * (_Cn.jumpNormalHeight * jumpStrengthMultiplier);
                    addY = Mathf.Min(addY, newAddY + (airSlideStartY - jumpStartY));
                }

                // The arc gives an absolute height above jumpStartY. Subtracting the current y
                // turns it into a step, which moves the transform and, for the owner, the camera
                // by the same amount.
                JumpDeltaY = (addY + jumpStartY) - thisTransform.position.y; // current height to be added due to jump
                
                thisTransform.position += Vector3.up * JumpDeltaY; // change to non-absolute
                if(IsOwner) {
                    cameraController.AdjustVerticalOffset(JumpDeltaY);
                }

                // Descending ends the pending phase, which lets the landing branch below snap the
                // rider onto a surface.
                if(isJumpPending && JumpDeltaY < 0) {
                    isJumpPending = false;
                }
            }

            // ATTENTION: PlayerCollider and Camera must have the same Layer (can be changed for applications = raycasting)

            Vector3 velocity = Vector3.zero;
            // 0 means no surface was measured yet. It becomes the ray distance when the ray hits,
            // and -1 once the rider has been placed on the ground this step.
            float distTillPlatform = 0.0f; // means: on platform

            // The downward rays start twice the collider height above the feet. If an obstacle
            // lies above, this start is lowered to just under it, so the ray does not begin inside
            // the obstacle. With a height of 2 and an obstacle 1 above the cast origin, the start
            // drops from 4 to 1.99.
            float playerRayStart = thisInnerCapsuleCollider.height * 2f;
            RaycastHit hit_upwards_dist;
            if(Physics.Raycast(thisTransform.position + thisInnerCapsuleCollider.height * 0.5f * (thisTransform.up), thisTransform.up, out hit_upwards_dist, thisInnerCapsuleCollider.height * 1.5f, _Cn.layer_Obstacle_ForRaycast)) {
                // for example for jumping up a wall
                playerRayStart = hit_upwards_dist.distance + thisInnerCapsuleCollider.height * 0.5f - 0.01f;
            }

            // These edge rays are cast only while a lane change is in progress. isOnEdge is the
            // lane being entered, and isOnEdge_Left is the lane being left, whichever side that
            // is.
            bool isOnEdge = false;
            RaycastHit hityUnderneath = new RaycastHit();
            bool isOnEdge_Left = false;
            RaycastHit hityUnderneath_Left = new RaycastHit();
            if(IsMovingHorizontally(SlotPosition.Center)) {
                // check the raycasts

                Vector3 cast_pos1 = thisTransform.position;
                cast_pos1.x = (int)CurrentSlotPosition * _Cn.slotDistance;
                // cast for the lane you're going into
                if(Physics.Raycast(cast_pos1 + playerRayStart * thisTransform.up, -thisTransform.up, out hityUnderneath, Mathf.Infinity, _Cn.layer_Obstacle_ForRaycast)) {
                    isOnEdge = true; 
                }

                Vector3 cast_pos2 = thisTransform.position;
                // If the rider's x is still below the target lane's x, it came from the lane one
                // index lower; otherwise from the lane one index higher.
                int leftOrRight = thisTransform.position.x < (int)CurrentSlotPosition * _Cn.slotDistance ? -1 : 1;
                cast_pos2.x = ((int)CurrentSlotPosition + leftOrRight) * _Cn.slotDistance;
                // cast for the lane you start from
                if(Physics.Raycast(cast_pos2 + playerRayStart * thisTransform.up, -thisTransform.up, out hityUnderneath_Left, Mathf.Infinity, _Cn.layer_Obstacle_ForRaycast)) {
                    isOnEdge_Left = true;
                }
            }

            RaycastHit hit;
            // Hits either platforms or obstacles, at any depth. With no hit the else branch ends
            // the rider's activity.
            if(Physics.Raycast(thisTransform.position + playerRayStart * thisTransform.up, -thisTransform.up, out hit, Mathf.Infinity, _Cn.layer_Platform_And_Obstacle_ForRaycast)) {
                // on the platform (if not immediately below the platform, then above a hole = pit)
                distTillPlatform = hit.distance;
                // prevHitTransform keeps the last surface hit. Jump, JumpCoRoutine,
                // ResetJumpParameters and the pause handlers read its tag and collider later.
                if(hit.transform.Equals(prevHitTransform) == false) {
                    // new platform
                    prevHitTransform = hit.transform;
                }

                // Contains("Grind") matches any tag holding that word, including GrindNoSnow and
                // Tree_Grind.
                if(hit.transform.tag.Contains("Grind")) {
                    isOnSnow = false;
                    if(m_Animator.GetInteger("Grind") == 0) {
                        // A grind starts only when the rider is not rising and is less than deltaY
                        // above the grind surface: 0.5 after a _360 jump, 2.5 otherwise.
                        float deltaY = (m_Animator.GetInteger("Jump") == (int)MyAnimationJumps._360) ? 0.5f : 2.5f;
                        if(JumpDeltaY < 0.01f) {
                            // begin grind
                            if(base.transform.position.y - hit.point.y < deltaY) {
                                // Random.Range(int, int) excludes the upper bound, and
                                // MyAnimationGrinds has 7 names, so the pick is 1..6, or only 5..6
                                // after a _360 jump.
                                int randomGrindAnim = UnityEngine.Random.Range(m_Animator.GetInteger("Jump") == (int)MyAnimationJumps._360 ? (int)MyAnimationGrinds.Five : (int)MyAnimationGrinds.One, Enum.GetNames(typeof(MyAnimationGrinds)).Length);
                                SetAnimatorInt("Grind", randomGrindAnim);
                                StartAnimationTrigger(MyAnimationTriggers.Grind_Trigger, false);
                            }
                        }
                        // Runs each step while the Grind int stays 0, as it does outside the
                        // Active state, but the distance is taken only on the first such step.
                        if(isGrinding == false) {
                            achDict[AchVars.distance_tempOnGrind] = (int)TotalMoveDistance;
                            isGrinding = true;
                        }
                    }
                    else {
                        // grinding
                        if(onGround) {
                            // A slide cannot continue on a grind. Sparks and the grind sound start
                            // together, only on the step where emission turns on.
                            if(IsSliding) {
                                StopCoroutine(slideRoutine);
                                StopSlide(true);
                            }

                            ParticleSystem.EmissionModule sparkEmission = grindSparkles.emission;
                            if(sparkEmission.enabled == false) {
                                sparkEmission.enabled = true;
                                if(IsOwner) audioManager.PlaySoundEffect(hit.transform.tag.Contains("GrindNoSnow") ? SoundEffects.GrindNoSnow : SoundEffects.GrindSnow);
                            }
                        }
                    }
                }
                else {
                    // stop any grind anims
                    if(m_Animator.GetInteger("Grind") != 0) {
                        // Adds the distance covered since the grind began and checks GrindMaster
                        // against the run total.
                        if(isGrinding) {
                            // stop grind
                            achDict[AchVars.distance_onGrind] += (int)TotalMoveDistance - achDict[AchVars.distance_tempOnGrind];
                            if(achDict[AchVars.distance_onGrind] >= achConsDict[AchCons.grindMaster_distance]) {
                                achievementManager.CompleteAchievement(AchievementTitle.GrindMaster);
                            }
                            isGrinding = false;
                        }
                        // If the lane being entered also holds a grind, the grind animation and
                        // sound continue across the lane change.
                        bool grindOnFutureSide = false;
                        if(isOnEdge && hityUnderneath.transform != null) { // null if extra lane
                            grindOnFutureSide = hityUnderneath.transform.tag.Contains("Grind");
                        }
                        if(grindOnFutureSide == false) {
                            // to be able to grind from one board to another without releasing the button
                            if(achDict[AchVars.grind_jumped] == 0) {
                                // The begin and end sides are kept while grind_jumped is 1, so
                                // DecisionTroubles and QuickFingers can still compare them after
                                // the jump.
                                achDict[AchVars.grind_beginLeft] = 0;
                                achDict[AchVars.grind_beginRight] = 0;
                                achDict[AchVars.grind_endRight] = 0;
                                achDict[AchVars.grind_endLeft] = 0;
                            }
                            SetAnimatorInt("Grind", 0);
                            if(IsOwner) audioManager.StopSoundEffect(SoundEffects.GrindNoSnow);
                        }
                    }

                    // These tags count as off-snow surfaces for the riding effects.
                    if(hit.transform.CompareTag("Car") 
                    || hit.transform.CompareTag("Gondola") 
                    || hit.transform.CompareTag("Lorry") 
                    || hit.transform.CompareTag("Bus") 
                    || hit.transform.CompareTag("Tree_Grind") 
                    || hit.transform.CompareTag("SnowGroomer")
                    || hit.transform.CompareTag("ElectricBox"))
                    {
                        isOnSnow = false;
                    }
                }

                if(hit.transform.CompareTag("Halfpipe"))
                {
                    isOnSnow = false;
                    if(isJumping) {
                        // The rider has landed in the halfpipe when it is descending, the surface
                        // lies no more than 1 below the feet, and no lane change is in progress.
                        // Landing sends the rider to the other side: ChangeSlots goes right from
                        // Left and left from anything else, smoothly and without a lane animation.
                        if(JumpDeltaY < 0f && distTillPlatform <= playerRayStart + 1f && !IsMovingHorizontally(SlotPosition.Center)) {
                            // player landed on halfpipe
                            if(achDict[AchVars.jump_halfpipe] == 1) {
                                StartCoroutine(Ach_SetAndResetAfter(AchVars.recently_used_halfpipe, 1, 1f));
                                if((achDict[AchVars.jump_rampBeginLeft] == 1 && CurrentSlotPosition == SlotPosition.Right) 
                                    || (achDict[AchVars.jump_rampBeginRight] == 1 && CurrentSlotPosition == SlotPosition.Left))
                                {
                                    achievementManager.CompleteAchievement(AchievementTitle.Switcheroo);
                                }
                            }
                            // switch lanes to opposite of start platform
                            ChangeSlots(CurrentSlotPosition == SlotPosition.Left, true, false);
                            StartAnimationTrigger(MyAnimationTriggers.Land_Trigger, true);
                            if(IsSliding) {
                                StopCoroutine(slideRoutine);
                                StopSlide(true);
                            }
                        }
                    }
                    else {
                        // Outside a jump the rider sticks to the halfpipe surface height.
                        SetPlayerPosToHitpointY(hit.point.y);
                    }
                }

                // check for sounds
                if(isOnRamp && InAir()) {
                    // stop the sound
                    audioManager.StopSoundEffect(SoundEffects.RampUp);
                    isOnRamp = false;
                }
                else if(hit.transform.CompareTag("Ramp")) { // also rampUp and rampUp_Fire
                    // The ramp sound starts once when the rider reaches a Ramp surface and stops
                    // on the first step after leaving the ground; InAir reads onGround as it was
                    // left by the previous step.
                    if(!isOnRamp) {
                        isOnSnow = false;
                        audioManager.PlaySoundEffect(SoundEffects.RampUp);
                        isOnRamp = true;
                    }
                }

                if(distTillPlatform <= playerRayStart + 0.001f) { // measure of where the game should put the player or if he died
                    // The landing code runs when the surface is no higher than the ray start, and
                    // not while a jump is still rising. A platform-layer surface, a mesh collider,
                    // or a step up smaller than max(-JumpDeltaY, 0.5) snaps the rider onto it. A
                    // higher obstacle instead starts a crash at the end of the frame, unless
                    // Invincibility is active. Standing still, a 0.3 step snaps; a 1.0 step
                    // crashes.
                    if(!isJumping || !isJumpPending) {
                        //checks if the player is grounded or died or has to jump
                        if(hit.transform.gameObject.layer == _Cn.layer_Platform || hit.collider is MeshCollider || hit.point.y - thisTransform.position.y < Mathf.Max(-JumpDeltaY, 0.5f)) {
                            onGround = true;
                            SetPlayerPosToHitpointY(hit.point.y);
                        }
                        else if(!thisPowerUpManager.IsPowerUpActive(PowerUpTypes.Invincibility)) {
                            // player dies if not nullified by the SnowGroomer or object collider
                            StartCoroutine(CrashAtEndOfFrame(hit.transform.GetComponent<ObstacleObject>()));
                        }

                        //check if the player just landed from a jump, changes animation
                        if(isJumping) {
                            // Landing ends the jump and runs the landing achievements. A jump
                            // queued in the air then starts right away from the landing height;
                            // otherwise, unless sliding, the jump animation is cleared and, when
                            // not grinding, the land trigger plays.
                            ResetJumpParameters(true);
                            if(IsOwner) {
                                cameraController.steadyHeight = true;
                                audioManager.PlaySoundEffect(SoundEffects.Land);
                            }
                            if(jumpOnLand) // reset jump on land
                            {
                                Jump(thisTransform.position.y); // instant jump
                                jumpOnLand = false;
                            }
                            else if(IsSliding) {
                                // do nothing
                            }
                            else {
                                // keeps grinding with normal speed
                                SetAnimatorInt("Jump", 0);
                                if(m_Animator.GetInteger("Grind") == 0)
                                    StartAnimationTrigger(MyAnimationTriggers.Land_Trigger, true);
                            }
                        }
                        
                        // Marks the rider as placed, so the not-grounded branch below is skipped.
                        distTillPlatform = -1;
                    }
                }
            }
            else {
                // pit (assuming sonars were missed...)
                isPlayerActive = false;
                return;
            }

            // reset achievements for lorry/tree landing
            if(!isJumping) {
                // Landing counters with Now in their name are cleared as soon as the rider stands,
                // outside a jump, on a surface with another tag.
                if(!hit.transform.CompareTag("Lorry")) {
                    achDict[AchVars.landed_onLorryNow] = 0;
                }
                if(!hit.transform.CompareTag("Tree_Grind")) {
                    achDict[AchVars.landed_onTreeNow] = 0;
                }
                if(!hit.transform.CompareTag("Bus")) {
                    achDict[AchVars.landed_onBusNow] = 0;
                }
            }

            // Reached when the rider was not placed this step: it stands above empty space, a
            // lower surface, or is still in a jump.
            if(distTillPlatform != -1) // not on ground, but above obstacle or potential pit
            {
                bool fall = true;
                // During a lane change over two surfaces, the rider is lifted to the lower of the
                // two if it is below it, and does not fall.
                if(isOnEdge && isOnEdge_Left) {
                    float actualY = Mathf.Min(hityUnderneath_Left.point.y, hityUnderneath.point.y);
                    if(thisTransform.position.y < actualY) {
                        Vector3 newPos = thisTransform.position;
                        newPos.y = actualY;
                        thisTransform.position = newPos;
                        fall = false;
                    }
                }

                if(fall) {
                    // Outside a jump and the halfpipe, the rider starts a drop from its current
                    // height. Any slide ends and the sparks stop.
                    if(!isJumping) { // go fall down, no parcour possible!
                        if(!hit.transform.CompareTag("Halfpipe")) {
                            if(IsSliding) {
                                StopCoroutine(slideRoutine);
                                StopSlide(true);
                            }
                            SetJumpParameters(thisTransform.position.y, 1f, true);
                            // decide fall or duck down animation
                            float fallSize = distTillPlatform - playerRayStart;
                            // fallSize starts as the height of the feet above the surface below.
                            // During a lane change with a surface under the target lane, that
                            // surface is used instead. The fall animation plays only above
                            // _Cn.fallAnimMinDist.
                            if(isOnEdge && hityUnderneath.transform != null/* null => extra lane*/) {
                                fallSize = thisTransform.position.y - hityUnderneath.point.y;
                            }
                            if(fallSize > _Cn.fallAnimMinDist) {
                                StartAnimationTrigger(MyAnimationTriggers.Fall_Trigger, false);
                            }

                            ParticleSystem.EmissionModule sparkEmission = grindSparkles.emission;
                            sparkEmission.enabled = false;
                        }
                    }
                }
                if(distTillPlatform != 0) {
                    // velocity.y is still 0 here, so this asks whether the surface is above the
                    // feet. If it is, velocity is set so the step lifts the rider exactly onto it.
                    if(hit.point.y - (thisTransform.position.y + velocity.y * deltaTime) > 0) {
                        // fall faster than plattform (iOS BUG)
                        velocity.y = (hit.point.y - thisTransform.position.y) / deltaTime;
                    }
                }

                // Clearing onGround here is what makes InAir true for the next step and for the
                // input methods.
                onGround = false;
            }

            // horizontal movement handler
            float changeX = (NextHorizontalPosition - thisTransform.position.x) / deltaTime;
            // changeX is the speed that would reach the target in one step; the clamp limits it to
            // horizontalSpeed. A 2-unit gap at a step of 0.02 asks for 100 and gets 10.5, moving
            // 0.21 per step until the needed speed is below the clamp.
            velocity.x += Mathf.Clamp(changeX, -horizontalSpeed, horizontalSpeed);

            thisTransform.position += velocity * deltaTime;

            // Horizontal Movement Logic
            if(Mathf.Abs(changeX) > 0 && !IsMovingHorizontally(SlotPosition.Center)) {
                // Reached on the step where the rider arrives at the target x: it was moving
                // before the move and is not moving after it. The lane bools are cleared,
                // grind-jump lane achievements are checked, and OnLaneChanged fires.
                SetAnimatorBool("Left", false);
                SetAnimatorBool("Right", false);
                // DecisionTroubles needs a grind jump that lands in the lane opposite the grind's
                // start side. Doing this from both sides completes IWasRightAllAlong.
                if(achDict[AchVars.grind_jumped] == 1) {
                    if(((achDict[AchVars.grind_beginLeft] == 1 && CurrentSlotPosition == SlotPosition.Right) 
                        || (achDict[AchVars.grind_beginRight] == 1 && CurrentSlotPosition == SlotPosition.Left)))
                    {
                        achievementManager.CompleteAchievement(AchievementTitle.DecisionTroubles);
                        if(achDict[AchVars.grind_beginRight] == 1 && CurrentSlotPosition == SlotPosition.Left)
                            achDict[AchVars.grind_endLeft] = 1; // grind from right to left
                        else
                            achDict[AchVars.grind_endRight] = 1; // grind from left to right

                        if(achDict[AchVars.grind_endLeft] == 1 && achDict[AchVars.grind_endRight] == 1) {
                            // Grind from both right to left and left to right!
                            achievementManager.CompleteAchievement(AchievementTitle.IWasRightAllAlong);
                        }
                    }
                }
                if(OnLaneChanged != null)
                    OnLaneChanged();
            }

            if(gameManager.gameState == GameState.Inactive) { 
                // After the game ends the rider keeps updating only while airborne, so a fall into
                // a pit plays out.
                isPlayerActive = InAir(); // keep falling after the game has ended
            }

            // Distance since the last lane arrival or reset, compared against the StayInTrack
            // threshold.
            if(TotalMoveDistance - achDict[AchVars.distance_tempSlotChange] >= achConsDict[AchCons.stayInTrack_distance]) {
                achievementManager.CompleteAchievement(AchievementTitle.StayInTrack);
            }
            
            // Distance from DataManager since the last powerup activation.
            if(dataManager.GetDistance() - achDict[AchVars.distance_withoutPowerUps] >= achConsDict[AchCons.whoNeedsPowerUpsAnyway_distance]) {
                achievementManager.CompleteAchievement(AchievementTitle.WhoNeedsPowerUpsAnyway);
            }
            // The snow effects are switched only on a change of surface, not every step.
            if(isOnSnow && wasOnSnow == false) {
                setSnowEffects(true);
            }
            else if(!isOnSnow && wasOnSnow) {
                setSnowEffects(false);
            }
        }

        bool isOnRamp;

        bool wasOnSnow = false;
        /// <summary>
        /// Records the state for the next comparison. Only the owner plays or stops the riding
        /// sound, but every rider switches the snowline particles of its active model.
        /// </summary>
        private void setSnowEffects(bool state) {
            wasOnSnow = state;
            if(wasOnSnow == false) {
                if(IsOwner) audioManager.StopSoundEffect(SoundEffects.Ride);
            }
            else if(wasOnSnow == true) {
                if(IsOwner) audioManager.PlaySoundEffect(SoundEffects.Ride);
            }

            // Toggle Particle Effects while Riding
            ParticleSystem[] snowParticles = charManager.GetActiveCharModelHelper().snowlineParticles;
            foreach(ParticleSystem snowParticle in snowParticles) {
                ParticleSystem.EmissionModule sparkEmission = snowParticle.emission;
                sparkEmission.enabled = state;
            }
        }

        /// <summary>
        /// Waits until the end of the frame and crashes only if the game is still Active and the
        /// surface has an ObstacleObject component.
        /// </summary>
        private IEnumerator CrashAtEndOfFrame(ObstacleObject obstacle) {
            yield return new WaitForEndOfFrame();
            if(obstacle != null && (gameManager.gameState == GameState.Active)) {
                ObstacleCollision(obstacle, true, 0, obstacle.gameOverType, obstacle.tag);
            }
        }

        //disables the player movement given an absolute position
        private void SetPlayerPosToHitpointY(float hitpointY) { 
            // Sets only y, as an absolute height, leaving x and z unchanged.
            Vector3 newPos = thisTransform.position;
            newPos.y = hitpointY; 
            thisTransform.position = newPos;
        }

        /// <summary>
        /// At full time scale all three updates run in fixed steps; below full scale Update runs
        /// them instead, so exactly one path runs. The order matters: the reference, then the speed
        /// and distance, then the position.
        /// </summary>
        public void FixedUpdate() {
            if(Time.timeScale >= 1f) { // if we're paused, let the Update do the updating!
                PlayerReferenceUpdate(Time.fixedDeltaTime, Time.fixedUnscaledDeltaTime);
                PlayerSpeedUpdate(Time.fixedDeltaTime);
                PlayerPositionUpdate(Time.fixedDeltaTime);
            }
        }

        private void Update() {
            if(Time.timeScale < 1f) { // if we're paused, let the FixedUpdate do the updating!
                PlayerReferenceUpdate(Time.deltaTime, Time.unscaledDeltaTime);
                PlayerSpeedUpdate(Time.deltaTime);
                PlayerPositionUpdate(Time.deltaTime);
            }
        }
        
        /// <summary>
        /// Advances both references by the base speed times any extra multiplier. Scaled and
        /// unscaled time advance them differently when the time scale is not 1.
        /// </summary>
        private void PlayerReferenceUpdate(float deltaTime, float deltaTime_unscaled) {
            if(!isPlayerActive) {
                return;
            }

            float forwardMovement = GetForwardSpeedForCurrentDistance();
            if(gameManager.ExtraSpeedMultiplier != 1f) {
                forwardMovement *= gameManager.ExtraSpeedMultiplier;
            }
            TotalMoveDistReference_Normal += forwardMovement * deltaTime;
            TotalMoveDistReference_Unscaled += forwardMovement * deltaTime_unscaled;
        }
        
        /// <summary>
        /// Computes this step's forward distance. The factor 1 + (target offset - current
        /// offset)/40 pushes the rider toward its target lead, with a floor of half the raw speed.
        /// At a raw speed of 20 with a target 12.5 ahead and no current lead, the speed is 20 ×
        /// 1.3125 = 26.25; it falls back as the lead grows.
        /// </summary>
        private void PlayerSpeedUpdate(float deltaTime) {
            if(!isPlayerActive) {
                return;
            }

            // Speed logic start (only for flying forward!)
            float rawForwardMovement = GetForwardSpeedForCurrentDistance();
            float forwardMovement = rawForwardMovement;
            if(gameManager.ExtraSpeedMultiplier != 1f) {
                forwardMovement *= gameManager.ExtraSpeedMultiplier;
            }

            //checks if there are any boosts
            float TotalMoveDistReferenceSynced = TotalMoveDistReference_Normal;
            // When online, the owner publishes how far its scaled reference has moved from its
            // unscaled one. A remote rider adds that offset to its own unscaled reference, so its
            // offset is measured against the owner's timeline.
            if(GameManager.network.IsOnline) {
                if(IsOwner) {
                    _unscaledOffset = TotalMoveDistReference_Normal - TotalMoveDistReference_Unscaled;
                } else {
                    TotalMoveDistReferenceSynced = TotalMoveDistReference_Unscaled + _unscaledOffset;
                }
            }
            float currentOffsetDist = TotalMoveDistance - TotalMoveDistReferenceSynced;
            float offsetDistance = TargetOffsetDist - currentOffsetDist;
            // The floor uses the raw speed without ExtraSpeedMultiplier. A target 20.5 behind the
            // current lead gives 20 × 0.4875 = 9.75, which the floor raises to 10.
            forwardMovement = Mathf.Max(rawForwardMovement * 0.5f, forwardMovement * (1f + offsetDistance/40f));
            //changes the players lane moving speed
            if(IsMovingHorizontally(SlotPosition.Center) == false) {// since we divide by delta. not needed here
                // Lane speed is taken only between lane changes, so one move keeps one speed.
                horizontalSpeed = 9.0f + 3f * GetCurrentSpeedMultiplier0to1();

                if(prevHitTransform != null && prevHitTransform.CompareTag("Halfpipe")) {
                    horizontalSpeed *= 0.8f;
                }
            }
            
            // From here on forwardMovement is a distance, not a speed; both TotalMoveDistance and
            // MoveObjects receive it.
            forwardMovement *= deltaTime; // better + safer to multiply here
            TotalMoveDistance += forwardMovement;

            // Only the owner moves the world, and only while Active. Online, the anchor passed to
            // MoveObjects is the rider with the smallest z, the one furthest back.
            if(IsOwner) {
                // begin update all objects
                if(gameManager.gameState == GameState.Active) {
                    // move platforms and obstacles
                    infiniteObjectGenerator.MoveObjects(forwardMovement, GameManager.network.IsOnline ? gameManager.AllPlayer.Values.OrderByDescending(x => x.transform.position.z).Last().transform : thisTransform);
                    gameManager.UpdateGame(forwardMovement); // updates the collectable and board animation
                }

                // Multiplayer Code - sync Player positions
                if(GameManager.network.IsOnline && (Time.time - lastSyncTime_Send) > 1f) {
                    // Sent at most once per second: the current offset pair and the slot, as a
                    // smooth change.
                    lastSyncTime_Send = Time.time;
                    GameManager.network.RPC_Send_PlayerMove(TargetOffsetDist, _unscaledOffset);
                    GameManager.network.RPC_Send_PlayerChangeSlots((int)CurrentSlotPosition, true);
                }
            }
            else {
                // Updates the position of the remote player without affecting anything
                float remoteOffsetToMe = TotalMoveDistance - instance.TotalMoveDistance;
                // A remote rider sits at a z equal to how far its distance is ahead of or behind
                // the owner's.
                Vector3 newPos = thisTransform.position;
                newPos.z = remoteOffsetToMe;
                thisTransform.position = newPos;

                // Updated only while the remote rider is ahead of the owner and on the ground.
                if(remoteOffsetToMe > 0 && TotalMoveDistance > lastMomentumMoveDist + _Cn.momentumInterval && ! InAir()) {
                    lastMomentumMoveDist = TotalMoveDistance;
                }
            }
        }

        /// <summary>
        /// Subtracts the same amount from the distance and both references, so the boost offset
        /// between them stays unchanged.
        /// </summary>
        public void ReduceTotalMoveDistance(float v) {
            TotalMoveDistance -= v;
            TotalMoveDistReference_Normal -= v;
            TotalMoveDistReference_Unscaled -= v;
        }

        public float GetForwardSpeedForCurrentDistance() {
            // The debug flags pin the speed to the end of the range. Otherwise the speed is looked
            // up at the run distance plus the starting distance.
            if(_Cn.debug_useMinSpeed) {
                return minForwardSpeed;
            } else if (_Cn.debug_useMaxSpeed) {
                return maxForwardSpeed;
            }
            //gets the speed of the player forward movement
            return forwardSpeeds.GetValue(TotalMoveDistance + dataManager.StartingDist);
        }

        /// <summary>
        /// The current speed as a multiple of the minimum: with a minimum of 10 and a current speed
        /// of 15, 1.5.
        /// </summary>
        public float GetCurrentSpeedMultiplier() {
            if(_Cn.debug_useMinSpeed) {
                return 1;
            } else if(_Cn.debug_useMaxSpeed) {
                return maxForwardSpeed / minForwardSpeed;
            }
            return GetForwardSpeedForCurrentDistance() / minForwardSpeed;
        }

        /// <summary>
        /// The current speed mapped onto 0..1 between the minimum and maximum: with 10, 20 and 15,
        /// 0.5. Lane speed, jump duration, slide duration and animation speed all scale with it.
        /// </summary>
        public float GetCurrentSpeedMultiplier0to1() {
            if(_Cn.debug_useMinSpeed) {
                return 0;
            } else if(_Cn.debug_useMaxSpeed) {
                return 1;
            }
            return (GetForwardSpeedForCurrentDistance() - minForwardSpeed) / (maxForwardSpeed - minForwardSpeed);
        }

        //changes the lane of the player, with the option of an animation or not
        public void ChangeSlots(bool right, bool smooth = true, bool withAnimation = true) 
        {
            // During a tutorial, only input in the tutorial's direction is accepted, and it also
            // ends the tutorial pause. Any other lane input is dropped.
            if((right && gameManager.TutorialType == TutorialType.Right) || (!right && gameManager.TutorialType == TutorialType.Left)) {
                StartCoroutine(gameManager.PauseGame(false, false, TutorialType.None));
            }
            else if(gameManager.TutorialType != TutorialType.None) {
                return;
            }
            // Steps one slot, but the clamp range keeps the result inside -1..1, or at the current
            // slot if that is already further out. From -1 moving left, Clamp(-2, -1, 1) returns
            // -1, so the target equals the current slot.
            SlotPosition targetSlot = (SlotPosition)Mathf.Clamp((int)CurrentSlotPosition + (right ? 1 : -1), Mathf.Min((int)CurrentSlotPosition, -1), Mathf.Max((int)CurrentSlotPosition, 1));
            if(targetSlot == CurrentSlotPosition) {
                RaycastHit ray;
                // When the step was blocked, a sideways ray from one unit above the rider looks
                // for an extra lane on that side; if one is hit, the target goes one slot further.
                if(Physics.Raycast(thisTransform.position + thisTransform.up, Vector3.right * (right ? 1 : -1), out ray, Mathf.Infinity, _Cn.layer_ExtraLane_ForRaycast)) {
                    // extra lane, go double
                    targetSlot = (SlotPosition)((int)targetSlot + (right ? 1 : -1));
                }
            }

            // The smooth path sets a target that PlayerPositionUpdate moves toward; the instant
            // path moves x at once.
            if(smooth)
                StartCoroutine(ChangeSlots_Smooth(targetSlot, withAnimation));
            else
                ChangeSlots_Instantly(targetSlot);
        }

        /// <summary>
        /// Raw Logic for changing slots - no animations, side-effects, etc
        /// Use ChangeSlots() instead
        /// </summary>
        public void ChangeSlots_Instantly(SlotPosition targetSlot) {
            // Makes no change for the same slot. Otherwise it sends the slot as a non-smooth
            // change when online and owner, then sets both the slot and x.
            if(targetSlot == CurrentSlotPosition) {
                return;
            }
            if(GameManager.network.IsOnline && IsOwner) {
                GameManager.network.RPC_Send_PlayerChangeSlots((int)targetSlot, false);
            }
            SetCurrentSlotPosition(targetSlot);

            var newPos = thisTransform.position;
            newPos.x = NextHorizontalPosition;
            thisTransform.position = newPos;
        }

        /// <summary>
        /// Its code has no yield before setting the slot, so StartCoroutine applies the change at
        /// once. An unchanged target only plays a bump: offline, on the ground, not sliding and not
        /// grinding.
        /// </summary>
        public IEnumerator ChangeSlots_Smooth(SlotPosition targetSlot, bool withAnimation) {
            jumpOnLand = false;
            if(targetSlot == CurrentSlotPosition) {
                if(!GameManager.network.IsOnline && !InAir() && !IsSliding && m_Animator.GetInteger("Grind") == 0)
                {
                    // movingRight is true only when the blocked slot is SlotPosition.Right; every
                    // other blocked slot plays the Left bump.
                    bool movingRight = targetSlot == SlotPosition.Right;

                    SetAnimatorBool(movingRight ? "Right" : "Left", true);
                    StartAnimationTrigger(MyAnimationTriggers.Stumble_Trigger, false);
                    if(IsOwner) gameManager.CamShake();
                    // The bool stays set for one frame, long enough for the animator to read it
                    // together with the stumble trigger.
                    yield return new WaitForEndOfFrame();
                    SetAnimatorBool(movingRight ? "Right" : "Left", false);
                }
                yield break;
            }

            if(GameManager.network.IsOnline && IsOwner) {
                GameManager.network.RPC_Send_PlayerChangeSlots((int)targetSlot, true);
            }
            if(withAnimation)
            {
                if(IsOwner) audioManager.PlaySoundEffect(SoundEffects.ChangeLane);
                // Lane animations play only when not grinding, not in a grind jump, and below a
                // _360 jump. In a grind, the side the grind started on is recorded instead.
                if(m_Animator.GetInteger("Grind") == 0 && achDict[AchVars.grind_jumped] == 0) {
                    if(m_Animator.GetInteger("Jump") < (int)MyAnimationJumps._360) {
                        if((int)targetSlot > (int)CurrentSlotPosition) //moving right
                        {
                            SetAnimatorBool("Right", true);
                            StartAnimationTrigger(MyAnimationTriggers.Right_Trigger, true);
                        }
                        else //moving left
                        {
                            SetAnimatorBool("Left", true);
                            StartAnimationTrigger(MyAnimationTriggers.Left_Trigger, true);
                        }
                    }
                }
                else { // is grinding
                    if(CurrentSlotPosition == SlotPosition.Left) {
                        achDict[AchVars.grind_beginLeft] = 1;
                    }
                    else if(CurrentSlotPosition == SlotPosition.Right) {
                        achDict[AchVars.grind_beginRight] = 1;
                    }
                }
            }

            // Setting the slot also sets NextHorizontalPosition, which the position update then
            // moves toward.
            SetCurrentSlotPosition(targetSlot);
        }

        public void SetCurrentSlotPosition(SlotPosition slot) {
            CurrentSlotPosition = slot;
            NextHorizontalPosition = (int)CurrentSlotPosition * _Cn.slotDistance;
        }

        /// <summary>
        /// A negative slot value asks whether the rider is moving left, a positive one whether it
        /// is moving right, and zero whether it is moving at all. Callers pass Center for the last
        /// case.
        /// </summary>
        public bool IsMovingHorizontally(SlotPosition slot) {
            if((int)slot < 0) {
                return NextHorizontalPosition - thisTransform.position.x < 0f;
            }
            if((int)slot > 0) {
                return NextHorizontalPosition - thisTransform.position.x > 0f;
            }
            return NextHorizontalPosition - thisTransform.position.x != 0f;
        }

        public void Jump(float jumpStartY, float jumpStrength = 1f /*fixed value*/) { // jumpStrength > 1 is a ramp
            // The tutorial gate matches ChangeSlots: a jump ends the jump tutorial and is dropped
            // during any other.
            if(gameManager.TutorialType == TutorialType.Jump) {
                StartCoroutine(gameManager.PauseGame(false, false, TutorialType.None));
            }
            else if(gameManager.TutorialType != TutorialType.None) {
                return;
            }

            // Don't jump on halfpipe
            if(prevHitTransform != null) {
                Collider col = prevHitTransform.GetComponent<Collider>();
                if(col != null) {
                    // A mesh collider under the rider blocks normal jumps but lets ramp jumps,
                    // with strength above 1, through.
                    if(col is MeshCollider) { // attached
                        if(jumpStrength == 1) return;
                        // else continue; allows ramp.
                    }
                }
            }

            if(InAir() && jumpStrength == 1f)
            {
                // A normal jump pressed in the air is buffered for 0.35 s. The landing code fires
                // it, and restarting the timer measures the window from the latest press.
                jumpOnLand = true;
                if(jumpLandRoutine != null)
                    StopCoroutine(jumpLandRoutine);
                jumpLandRoutine = StartCoroutine(ResetJumpOnLand());

                return;
            }

            // JumpCoRoutine has no wait, so the jump parameters are set before StartCoroutine
            // returns. The jump is then sent to the other players when online and owner.
            StartCoroutine(JumpCoRoutine(jumpStartY, jumpStrength));
            if(GameManager.network.IsOnline && IsOwner) {
               GameManager.network.RPC_Send_PlayerJump(jumpStartY, jumpStrength);
            }
        }

        private IEnumerator ResetJumpOnLand() {
            yield return new WaitForSeconds(0.35f);
            jumpOnLand = false;
        }

        /// <summary>
        /// Picks the jump animation, updates the ramp, halfpipe and bus flags, ends any slide or
        /// grind, plays a sound and sets the jump parameters. Both branches read prevHitTransform's
        /// tag, so a surface must have been hit by an earlier position update.
        /// </summary>
        public IEnumerator JumpCoRoutine(float jumpStartY, float jumpStrength) {
            int jumpIndex = 0;
            float rng = UnityEngine.Random.value;

            if(jumpStrength > 1) {
                // A halfpipe ramp records the starting side, and the animation depends on it:
                // Roll3 or Ramp1 from the left, Roll4 or Ramp3 from the right, with even odds.
                if(prevHitTransform.CompareTag("Halfpipe")) {
                    // ride to backside, back upper half with random half's variation
                    achDict[AchVars.jump_halfpipe] = 1;
                    if(achDict[AchVars.recently_used_halfpipe] == 1) {
                        achievementManager.CompleteAchievement(AchievementTitle.PipeToPipe);
                    }
                    if(thisTransform.position.x < 0) {
                        achDict[AchVars.jump_rampBeginLeft] = 1;
                        if(rng < 0.5f)
                            jumpIndex = 6;
                        else
                            jumpIndex = 8;
                    }
                    else {
                        achDict[AchVars.jump_rampBeginRight] = 1;
                        if(rng < 0.5f)
                            jumpIndex = 7;
                        else
                            jumpIndex = 10;
                    }
                }
                else {
                    // Other ramps: 10% each for Roll1 to Roll4, 20% for Ramp1, 10% for Ramp2 and
                    // 30% for Ramp3.
                    if(rng < 0.1f)
                        jumpIndex = 4;
                    else if(rng < 0.2f)
                        jumpIndex = 5;
                    else if(rng < 0.3f)
                        jumpIndex = 6;
                    else if(rng < 0.4f)
                        jumpIndex = 7;
                    else if(rng < 0.6f)
                        jumpIndex = 8;
                    else if(rng < 0.7f)
                        jumpIndex = 9;
                    else
                        jumpIndex = 10;

                    // A ramp taken soon after dropping from height, or from a start above 3, is
                    // marked for the RampDropAndBack and RampDropToGrind checks on landing.
                    if(achDict[AchVars.recently_jump_downFromHigh] == 1 || achDict[AchVars.jump_beginHigh] == 1) {
                        achDict[AchVars.jump_rampFromHigh] = 1;
                    }
                    if(achDict[AchVars.recently_used_ramp] == 1 || achDict[AchVars.jump_ramp] == 1) {
                        achievementManager.CompleteAchievement(AchievementTitle.RampToRamp);
                    }
                    achDict[AchVars.jump_ramp] = 1;
                    achDict[AchVars.jump_ramp_count]++;
                    // Hangtime completes on the jump that brings the run's ramp count exactly to
                    // the threshold.
                    if(achDict[AchVars.jump_ramp_count] == achConsDict[AchCons.hangtime_jumps]) {
                        achievementManager.CompleteAchievement(AchievementTitle.Hangtime);
                    }
                }
            }
            else {
                // Normal jumps: 40% Olli, 40% Indy, 20% _360, except that a _360 is replaced by
                // Olli when the grind animation is already Five or higher.
                if(rng < 0.4f)
                    jumpIndex = 1;
                else if(rng < 0.8f)
                    jumpIndex = 2;
                else if(m_Animator.GetInteger("Grind") >= (int)MyAnimationGrinds.Five) // 360 and up
                    jumpIndex = 1;
                else // regular jump with plenty of grind animations
                    jumpIndex = 3;

                if(prevHitTransform.CompareTag("Bus")) {
                    if(CurrentSlotPosition == SlotPosition.Left) achDict[AchVars.jump_busBeginLeft] = 1;
                    else if(CurrentSlotPosition == SlotPosition.Right) achDict[AchVars.jump_busBeginRight] = 1;
                }
            }

            if(IsSliding) {
                StopCoroutine(slideRoutine);
                StopSlide(true);
            }
            // The slide ends before the jump animation is set, so the duck state does not mix with
            // the jump.
            SetAnimatorInt("Jump", jumpIndex);
            StartAnimationTrigger(MyAnimationTriggers.Jump_Trigger, false);

            if(IsOwner && m_Animator.GetInteger("Grind") != 0) {
                audioManager.StopSoundEffect(SoundEffects.GrindNoSnow);
            }

            // Jumping out of a grind marks grind_jumped, which keeps the grind's start side for
            // the lane achievements until landing.
            if(m_Animator.GetInteger("Grind") != 0) {// inside
                achDict[AchVars.grind_jumped] = 1;

                // 1 and 2 directly after grind and after grind-end are the only ones needed, so we can reset it here:
                SetAnimatorInt("Grind", 0);
            }
            if(IsOwner) {
                // Ramp jumps free the camera height, and the character's own sound is chosen 60%
                // of the time. Normal jumps choose it 10% of the time.
                if(jumpStrength > 1) //if by ramp, jump loudly
                {
                    cameraController.steadyHeight = false;
                    if(UnityEngine.Random.Range(0f, 1f) < 0.6f)
                        audioManager.PlaySoundEffect(characters[characters.SelectedCharacter].SoundEffect);
                    else
                        audioManager.PlaySoundEffect(SoundEffects.JumpNormal);
                }
                else {
                    if(UnityEngine.Random.Range(0f, 1f) < 0.9f)
                        audioManager.PlaySoundEffect(SoundEffects.JumpNormal);
                    else
                        audioManager.PlaySoundEffect(characters[characters.SelectedCharacter].SoundEffect);
                }
            }

            // The arc parameters are set only after the animation and sound, so the next position
            // update starts the arc from jumpStartY.
            SetJumpParameters(jumpStartY, jumpStrength, false);

            ParticleSystem.EmissionModule sparkEmission = grindSparkles.emission;
            sparkEmission.enabled = false;
            yield break;
        }

        float jumpCurTime;
        float jumpStartY;
        float jumpDuration;
        bool jumpIsDrop;
        float jumpStrengthMultiplier;

        float airSlideStartTime;
        float airSlideStartY;

        // jumpIsDrop should be true when the player isn't jumping manually (the player just ended up at this height)
        private void SetJumpParameters(float startY, float jumpStrength, bool drop) {
            // A start above 3 marks a high start for the ramp-from-high checks.
            if(startY > 3) {
                achDict[AchVars.jump_beginHigh] = 1;
            }

            jumpStartY = startY;
            jumpStrengthMultiplier = jumpStrength;
            jumpIsDrop = drop;
            // The duration goes linearly from the minimum-speed value to the maximum-speed value
            // as speed rises; with durations of 0.8 and 0.6, half speed gives 0.7. The strength
            // then scales it by 1 + (strength - 1) × 0.6, so a strength of 2 gives 1.12.
            jumpDuration = _Cn.jumpNormalMinSpeedDuration - GetCurrentSpeedMultiplier0to1() * (_Cn.jumpNormalMinSpeedDuration - _Cn.jumpNormalMaxSpeedDuration); // faster at higher speeds
            jumpDuration *= (1 + (jumpStrengthMultiplier - 1) * 0.6f); // faster at higher strengths (flatten the curve a little)

            jumpCurTime = 0;
            // Both flags start true. The arc clears the pending flag when descending, and landing
            // clears both.
            isJumping = isJumpPending = true;
        }

        private void ResetJumpParameters(bool alive) {
            // Always clears the jump. With alive false, as from GameOver, it stops before any
            // landing achievement.
            JumpDeltaY = 0;
            isJumping = isJumpPending = false;
            if(jumpLandRoutine != null) StopCoroutine(jumpLandRoutine);
            if(!alive) return;

            // Dropping from above 3 to below 3 opens a 1 s window in which a ramp counts as taken
            // from height.
            if(jumpStartY > 3) {
                if(thisTransform.position.y < 3) {
                    StartCoroutine(Ach_SetAndResetAfter(AchVars.recently_jump_downFromHigh, 1, 1f));
                }
            }
            // A ramp taken from height completes RampDropAndBack if it lands above 3, or
            // RampDropToGrind if it lands in a grind.
            if(achDict[AchVars.jump_rampFromHigh] == 1) {
                if(thisTransform.position.y > 3) {
                    achievementManager.CompleteAchievement(AchievementTitle.RampDropAndBack);
                }
                else if(m_Animator.GetInteger("Grind") != 0) {
                    achievementManager.CompleteAchievement(AchievementTitle.RampDropToGrind);
                }
            }
            // A ramp landing opens a 0.4 s window in which the next ramp counts for RampToRamp.
            if(achDict[AchVars.jump_ramp] == 1) {
                // turns off the ramp "stuntiness" achievement - used and reused a few times,  to allow a combo
                StartCoroutine(Ach_SetAndResetAfter(AchVars.recently_used_ramp, 1, 0.4f));
            }

            if(achDict[AchVars.grind_jumped] == 1) {
                if(((achDict[AchVars.grind_beginLeft] == 1 && CurrentSlotPosition == SlotPosition.Right) || (achDict[AchVars.grind_beginRight] == 1 && CurrentSlotPosition == SlotPosition.Left))) {
                    achievementManager.CompleteAchievement(AchievementTitle.QuickFingers);
                }
            }

            //check which landing it is
            if(prevHitTransform.CompareTag("Tree_Grind")) { // most tree_grind also have a lorry tag
                achDict[AchVars.landed_onTreeNow]++;
                if(achDict[AchVars.landed_onTreeNow] == 4) // can get harder
                    achievementManager.CompleteAchievement(AchievementTitle.ForOurLogs);
            }

            if(prevHitTransform.CompareTag("Bus")) { // not part of lorry achievement right now
                achDict[AchVars.landed_onBusNow]++;
                // The third bus landing in a row completes HonkHonk unless it is already complete.
                // Otherwise, landing in the lane opposite to where a bus jump began completes
                // FastAndFurious.
                if(!achievementManager.IsAchievementCompleted(AchievementTitle.HonkHonk) && achDict[AchVars.landed_onBusNow] == 3) {
                    achievementManager.CompleteAchievement(AchievementTitle.HonkHonk);
                }
                else if((achDict[AchVars.jump_busBeginLeft] == 1 && CurrentSlotPosition == SlotPosition.Right) || (achDict[AchVars.jump_busBeginRight] == 1 && CurrentSlotPosition == SlotPosition.Left)) {
                    achievementManager.CompleteAchievement(AchievementTitle.FastAndFurious);
                }
            }

            if(prevHitTransform.CompareTag("Lorry")) { // old tag: truckObject
                // The first lorry landing sets the counter to 1 for 10 s, and a second landing
                // within that time makes 2 and completes MiningIsFun. The run counter completes
                // MiningIsExhausting at 10.
                if(achDict[AchVars.landed_onLorryNow] == 0) // reset this
                    StartCoroutine(Ach_SetAndResetAfter(AchVars.landed_onLorryNow, 1, 10f));
                else
                    achDict[AchVars.landed_onLorryNow]++;
                if(achDict[AchVars.landed_onLorryNow] == 2)
                    achievementManager.CompleteAchievement(AchievementTitle.MiningIsFun);

                achDict[AchVars.landed_onLorryRun]++; // resets at a new run
                if(achDict[AchVars.landed_onLorryRun] == 10)
                    achievementManager.CompleteAchievement(AchievementTitle.MiningIsExhausting);
            }

            // Same pattern for gondolas, except that the position update does not clear this Now
            // counter, so only the 10 s window ends it.
            if(prevHitTransform.CompareTag("Gondola")) { // old tag: truckObject
                                                         // same achievement, just different tag
                if(achDict[AchVars.landed_onGondolaNow] == 0) // reset this
                    StartCoroutine(Ach_SetAndResetAfter(AchVars.landed_onGondolaNow, 1, 10f));
                else
                    achDict[AchVars.landed_onGondolaNow]++;
                if(achDict[AchVars.landed_onGondolaNow] == 2)
                    achievementManager.CompleteAchievement(AchievementTitle.JustAMinorIncident);

                achDict[AchVars.landed_onGondolaRun]++; // resets at a new run
                if(achDict[AchVars.landed_onGondolaRun] == 10)
                    achievementManager.CompleteAchievement(AchievementTitle.SoManyProblems);
            }

            // Same pattern for cars; again only the 10 s window ends the Now counter.
            if(prevHitTransform.CompareTag("Car")) { // old tag: truckObject
                                                     // same achievement, just different tag
                if(achDict[AchVars.landed_onCarNow] == 0) // resets this
                    StartCoroutine(Ach_SetAndResetAfter(AchVars.landed_onCarNow, 1, 10f));
                else
                    achDict[AchVars.landed_onCarNow]++;
                if(achDict[AchVars.landed_onCarNow] == 2)
                    achievementManager.CompleteAchievement(AchievementTitle.JustALittleScratch);

                achDict[AchVars.landed_onCarRun]++; // resets at a new run
                if(achDict[AchVars.landed_onCarRun] == 10)
                    achievementManager.CompleteAchievement(AchievementTitle.BreakThemAll);
            }

            // Per-jump flags are cleared only after every landing check has read them.
            achDict[AchVars.jump_ramp] = 0;
            achDict[AchVars.jump_halfpipe] = 0;
            achDict[AchVars.jump_rampBeginLeft] = 0;
            achDict[AchVars.jump_rampBeginRight] = 0;
            achDict[AchVars.jump_beginHigh] = 0;
            achDict[AchVars.jump_rampFromHigh] = 0;
            achDict[AchVars.jump_busBeginLeft] = 0;
            achDict[AchVars.jump_busBeginRight] = 0;

            // Clearing grind_jumped here ends the grind lane achievements for this jump.
            achDict[AchVars.grind_jumped] = 0;
        }

        public void PushDeviceButton() {
            // Sets the trigger directly, without the game-state check used by
            // StartAnimationTrigger.
            m_Animator.SetTrigger(MyAnimationTriggers.Device_Trigger.ToString());
       }

        protected void StartAnimationTrigger(MyAnimationTriggers anim, bool adjustSpeed) // track transitions with animator.IsInTransition(0)
        {
            // Does nothing while the game state is Inactive. With adjustSpeed the shared AnimSpeed
            // goes from 1 at minimum speed to 1.6 at maximum; the last trigger sets it for all
            // animations.
            if(m_Animator != null && gameManager.gameState != GameState.Inactive) {
                float animSpeed = adjustSpeed ? 1f + GetCurrentSpeedMultiplier0to1() * 0.6f : 1f;
                m_Animator.SetTrigger(Animator.StringToHash(anim.ToString()));
                m_Animator.SetFloat("AnimSpeed", animSpeed);
            }
        }

        protected void SetAnimatorBool(string anim, bool s, bool force = false) {
            if(m_Animator != null) {
                // Writes only while Active, unless force is set; StopSlide(true) uses force to
                // clear Duck outside play.
                if(gameManager.gameState == GameState.Active || force)
                    m_Animator.SetBool(anim, s);
            }
        }

        protected void SetAnimatorInt(string anim, int n, bool force = false) {
            if(m_Animator != null) {
                if(gameManager.gameState == GameState.Active || force)
                    m_Animator.SetInteger(anim, n);
            }
        }

        public bool InAir() {
            return !onGround;
        }

        public void BoostArea() { }

        public void SlowArea() { }

        // Touch event, change rigidbody for sliding
        public void Slide()
        {
            // The tutorial gate works as in Jump. A slide in the air cancels the jump animation
            // and records the time and height at which the steeper air-slide descent begins.
            // jumpIsDrop is cleared so that descent applies even to a fall.
            if(gameManager.TutorialType == TutorialType.Slide) {
                StartCoroutine(gameManager.PauseGame(false, false, TutorialType.None));
            }
            else if(gameManager.TutorialType != TutorialType.None) {
                return;
            }
            jumpOnLand = false;
            if(m_Animator == null) return;

            if(m_Animator.GetInteger("Grind") == 0 || InAir()) // allow ducking down during ramps and grind jumps
            {
                if(InAir()) {
                    SetAnimatorInt("Jump", 0);
                    airSlideStartTime = jumpCurTime;
                    airSlideStartY = thisTransform.position.y;
                    jumpIsDrop = false;
                }
                // don't slide if you're grinding
                if(m_Animator.GetInteger("Grind") == 0) {
                    SetAnimatorBool("Duck", true);
                    StartAnimationTrigger(MyAnimationTriggers.Duck_Trigger, false);
                }

                // Shorter at higher speed: a slideDuration of 1 s becomes 0.8 s at top speed.
                slideData.duration = _Cn.slideDuration * (1f - GetCurrentSpeedMultiplier0to1() * 0.2f); //faster at higher speeds
                // A new slide during a slide only restarts the timer. The collider and magnet are
                // shrunk only when a slide starts from standing.
                if(IsSliding && slideRoutine != null) {
                    StopCoroutine(slideRoutine);
                }
                else {
                    // during a jump, it shouldn't change here
                    ChangeCapsuleColliderMultiplier(thisInnerCapsuleCollider, innerColliderHeightDefault, innerColliderCenterYDefault, -1, 0.5f);
                    // While CoinMagnet is active, the magnet keeps its full size.
                    if(!thisPowerUpManager.IsPowerUpActive(PowerUpTypes.CoinMagnet)) {
                        Vector3 newColliderCenter = magnetColliderCenterDefault;
                        newColliderCenter.y *= 0.5f;
                        thisMagnetBoxCollider.center = newColliderCenter;
                        Vector3 newColliderSize = magnetColliderSizeDefault;
                        newColliderSize.y *= 0.5f;
                        thisMagnetBoxCollider.size = newColliderSize;
                    }
                }
                IsSliding = true;
                slideRoutine = StartCoroutine(DoSlide());

                if(GameManager.network.IsOnline && IsOwner) {
                    GameManager.network.RPC_Send_PlayerDuck();
                }
            }
        }

        // change rigidbody back after sliding
        private IEnumerator DoSlide() {
            // Records the start time for slideData and ends the slide normally after the duration.
            // On pause, GamePaused stops this routine and has slideData work out a new duration,
            // and on resume it starts the routine again.
            if(IsOwner) audioManager.PlaySoundEffect(SoundEffects.Duck);
            slideData.startTime = Time.time;
            yield return new WaitForSeconds(slideData.duration); // in case the game is paused/this is interrupted, calculate duration..
            StopSlide(false);
        }

        // ends the sliding and restores the collider
        private void StopSlide(bool force)
        {
            // A forced stop writes Duck even outside play and skips the end trigger. IsSliding
            // clears at once, while the collider comes back later through SlideEnding.
            if(IsOwner) audioManager.StopSoundEffect(SoundEffects.Duck);

            if(m_Animator != null) {
                if(m_Animator.GetBool("Duck")) {
                    SetAnimatorBool("Duck", false, force);
                    if(!force) {
                        StartAnimationTrigger(MyAnimationTriggers.Duck_End_Trigger, true); // 'round speed
                    }
                }
            }
            IsSliding = false;
            slideRoutine = null;

            StartCoroutine(SlideEnding(force));
        }

        private IEnumerator SlideEnding(bool force) {
            IsSlideEnding = true;
            // The collider is restored only if no new slide started during the wait, so a quick
            // second slide keeps the small shape.
            yield return new WaitForSeconds(force ? 0 : 0.15f);
            if(IsSliding == false) {
                ChangeCapsuleColliderMultiplier(thisInnerCapsuleCollider, innerColliderHeightDefault, innerColliderCenterYDefault, -1, 1);
                if(!thisPowerUpManager.IsPowerUpActive(PowerUpTypes.CoinMagnet)) {
                    thisMagnetBoxCollider.center = magnetColliderCenterDefault;
                    thisMagnetBoxCollider.size = magnetColliderSizeDefault;
                }
            }
            // IsSlideEnding stays true for a second wait after the restore.
            yield return new WaitForSeconds(force ? 0 : 0.15f);
            IsSlideEnding = false;
        }

        private void ChangeCapsuleColliderAbsolute(CapsuleCollider col, float newHeight, float newY, float newRadius) {
            // Each value at or below zero leaves that property unchanged.
            if(newHeight > 0)
                col.height = newHeight;
            if(newRadius > 0)
                col.radius = newRadius;
            if(newY > 0) {
                Vector3 newCenter = col.center;
                newCenter.y = newY;
                col.center = newCenter;
            }
        }

        private void ChangeCapsuleColliderMultiplier(CapsuleCollider col, float defaultHeight, float defaultY, float defaultRadius, float multiplier) {
            // Each default at or below zero skips that property. A height of 2 and a center y of
            // 1, with a multiplier of 0.5, become 1 and 0.5.
            if(defaultHeight > 0) {
                col.height = defaultHeight * multiplier; // modify for sliding or ducking or standing
            }
            if(defaultRadius > 0) {
                col.radius = defaultRadius * multiplier;
            }
            if(defaultY > 0) {
                Vector3 newPos = col.center;
                newPos.y = defaultY * multiplier;
                col.center = newPos;
            }
        }

        public void ObstacleCollisionFromBelow(Vector3 position) {
            // Bumping from below sets the target 10 behind and starts a drop from the current
            // height.
            TargetOffsetDist += -10f;

            SetJumpParameters(thisTransform.position.y, 1f, true);

            if(IsOwner) gameManager.CamShake();
        }

        //handles counter collisions with colliders
        public void ObstacleCollisionFromSide(float xStrafe) {
            // xStrafe < 0 moves the rider right, away from the side that was hit. The move is
            // smooth and has no lane animation.
            if(m_Animator.GetInteger("Grind") == 0)  // no animation while in the air, may cause nullification of the ramp
                StartAnimationTrigger(MyAnimationTriggers.Stumble_Trigger, false);
            ChangeSlots((xStrafe < 0f), true, false);
            if(IsOwner) gameManager.CamShake();
        }

        // handles collision with colliders (after Invincibility check)
        public void ObstacleCollision(ObstacleObject obstacle, bool isFullCollision, float collisionPosZ, GameOverType gameOverType, string tag) {
            // Ignored in god mode, outside the Active state, and while the rider is inactive.
            // Invincibility absorbs the hit: the powerup ends, an overlay flashes and a free
            // revive runs.
            if(gameManager.godMode || gameManager.gameState != GameState.Active || isPlayerActive == false) {
                return;
            }
            // Check for nullification
            if(thisPowerUpManager.IsPowerUpActive(PowerUpTypes.Invincibility)) {// only for invincibility
                ActivatePowerUp(PowerUpTypes.Invincibility, false);
                thisPowerUpManager.DeactivatePowerup(thisPowerUpManager.GetPowerUpActive(PowerUpTypes.Invincibility));
                CanvasLogicInGame.instance.ActivateOverlay(1, true);
                gameManager.ReviveFree(true);

                return;
            }

            // Online, only the owner reacts: the overlay flashes, the obstacle is hidden and the
            // target offset gets the full or half penalty. A remote rider does nothing here.
            if(GameManager.network.IsOnline) {
                if(IsOwner) {
                    // Flash Red (Full or half)
                    if(isFullCollision) {
                        CanvasLogicInGame.instance.ActivateOverlay(0.8f, false);
                        obstacle.gameObject.SetActive(false);
                        TargetOffsetDist += _Cn.slow_obstacleFullInner;
                    }
                    else {
                        CanvasLogicInGame.instance.ActivateOverlay(0.5f, false);
                        obstacle.gameObject.SetActive(false);
                        TargetOffsetDist += _Cn.slow_obstacleHalfInner;
                    }

                    // The removal is sent to the others only when this rider's rank is below the
                    // player count. The obstacle is named by its platform index and its sibling
                    // index.
                    if(gameManager.GetMyRank() < gameManager.AllPlayer.Count) {
                        // sync with others

                        // find platform index
                        int platIndex = infiniteObjectGenerator.GetPlatformForPosZ(thisTransform.position.z);

                        // find platform obstacle index
                        int obsIndex = obstacle.transform.GetSiblingIndex();
                        if(platIndex != -1) {
                            // tell other players to remove
                            GameManager.network.RPC_Send_RemoveObstacle(platIndex, obsIndex);
                        }
                        else {
                            Debug.LogError("Error with getting MP platform index");
                        }
                    }
                }
            }
            else {
                // move player a little backwards
                var newPos = thisTransform.position;
                // With a collisionPosZ of 0 the rider moves 0.1 back.
                newPos.z += collisionPosZ - 0.1f;
                thisTransform.position = newPos;

                // Trigger
                if(isFullCollision) {
                    StartAnimationTrigger(MyAnimationTriggers.Crash_Trigger, false);
                    // A full hit offline picks the crash pose from the game-over type; a pit picks
                    // Fall_1 to Fall_3 at random. A partial hit only flashes and stumbles.
                    switch(gameOverType) {
                        case GameOverType.WallFlat:
                            SetAnimatorInt("Crash", (int)MyAnimationCrashs.Wall);
                            break;
                        case GameOverType.WallRound:
                            SetAnimatorInt("Crash", (int)MyAnimationCrashs.Pfosten);
                            break;
                        case GameOverType.Moving:
                            SetAnimatorInt("Crash", (int)MyAnimationCrashs.Cam);
                            break;
                        case GameOverType.Pit:
                            SetAnimatorInt("Crash", UnityEngine.Random.Range((int)MyAnimationCrashs.Fall_1, Enum.GetNames(typeof(MyAnimationCrashs)).Length));
                            break;
                        default: // instant death assuming it came from behind, because of the collider
                            SetAnimatorInt("Crash", UnityEngine.Random.Range((int)MyAnimationCrashs.None, (int)MyAnimationCrashs.Cam));
                            break;
                    }
                }
                else {
                    CanvasLogicInGame.instance.ActivateOverlay(0.5f, false);
                    StartAnimationTrigger(MyAnimationTriggers.Stumble_Trigger, false);
                }
            }

            // The owner hands every non-absorbed hit to the game manager, online or offline.
            if(IsOwner) {
                gameManager.OwnerObstacleCollision(obstacle, isFullCollision, gameOverType, tag);
            }
        }

        // Sets the player target speed which is faster/slower than the actual forward speed 
        public void ActivateBoost(BoostTypes type)
        {
            // Each boost shifts the target lead that the speed formula chases, and the setter
            // sends it to the other players.
            switch(type) {
                case BoostTypes.SpeedIncrease:
                    TargetOffsetDist += _Cn.fast_boostFloor;
                    break;
                case BoostTypes.SpeedDecrease:
                    TargetOffsetDist += _Cn.slow_boostFloor;
                    break;
                case BoostTypes.SnowLineMomentum:
                    TargetOffsetDist += _Cn.fast_momentum;
                    break;
            }
        }

        /// <summary> 
        /// this method is only for activation and deactivation, to get the state, use thisPowerUpManager.isPowerUpActive() 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="activate"></param>
        public void ActivatePowerUp(PowerUpTypes type, bool activate) {
            // None is ignored. An activation resets the no-powerup distance and counts toward
            // Powerups; the type switch then applies effects both on activation and on
            // deactivation.
            if(type != PowerUpTypes.None) {
                if(activate) {
                    thisPowerUpManager.ActivatePowerup(type);

                    // some achievement logic
                    achDict[AchVars.distance_withoutPowerUps] = (int)dataManager.GetDistance();
                    statisticManager.stats_TotalPowerupsCollected++;
                    if(statisticManager.stats_TotalPowerupsCollected >= achConsDict[AchCons.powerups_powerUps]) {
                        achievementManager.CompleteAchievement(AchievementTitle.Powerups);
                    }
                }

                switch(type) {
                    case PowerUpTypes.CoinMagnet:
                        if(activate) {
                            thisExtraMagnetBoxCollider.gameObject.SetActive(true);
                            // Coins at activation are stored so that deactivation can add the
                            // coins gathered in between toward MoneyMagnet.
                            achDict[AchVars.coins_tempWithCoinMagnet] = dataManager.GetLevelCoins(Currencies.coins, false);
                            achDict[AchVars.powerups_coinMagnet]++;
                        }
                        else if(!activate) {
                            thisExtraMagnetBoxCollider.gameObject.SetActive(false);
                            int numCoinsWithMagnet = dataManager.GetLevelCoins(Currencies.coins, false) - achDict[AchVars.coins_tempWithCoinMagnet];
                            achDict[AchVars.coins_withCoinMagnet] += numCoinsWithMagnet;
                            if(achDict[AchVars.coins_withCoinMagnet] >= achConsDict[AchCons.moneyMagnet_coins]) {
                                achievementManager.CompleteAchievement(AchievementTitle.MoneyMagnet);
                            }
                        }
                        // usedPowerUps is created with the controller (the first run starts from the
                        // menu) and again at every non-menu reset.
                        usedPowerUps[0] = true;
                        break;
                    case PowerUpTypes.DoubleCoin:
                        if(IsOwner) {
                            gameManager.SetDoubleCoin(activate);
                        }
                        usedPowerUps[1] = true;
                        if(activate) achDict[AchVars.powerups_doubleCoin]++;
                        break;
                    case PowerUpTypes.ScoreMultiplier:
                        if(IsOwner) {
                            gameManager.SetScoreMultiplierPowerup(activate);
                        }
                        usedPowerUps[2] = true;
                        if(activate) achDict[AchVars.powerups_scoreMultiplier]++;
                        break;
                    case PowerUpTypes.Invincibility:
                        if(IsOwner) {
                            charManager.GetActiveCharModelHelper().SetInvincibility(activate);
                        }

                        usedPowerUps[3] = true;
                        if(activate)
                            achDict[AchVars.powerups_invincibility]++;
                        break;
                }

                // GottaCatchThemAll needs every slot in usedPowerUps set during this run. A
                // deactivation also sets its slot and repeats these checks.
                if(usedPowerUps.All(x => x)) {
                    achievementManager.CompleteAchievement(AchievementTitle.GottaCatchThemAll);
                }
                // These four use ==, so each completes on the activation that makes the count
                // equal to its threshold.
                if(achDict[AchVars.powerups_doubleCoin] == achConsDict[AchCons.doubleUp_powerUps]) {
                    achievementManager.CompleteAchievement(AchievementTitle.DoubleUp);
                }
                if(achDict[AchVars.powerups_invincibility] == achConsDict[AchCons.angelic_powerUps]) {
                    achievementManager.CompleteAchievement(AchievementTitle.Angelic);
                }
                if(achDict[AchVars.powerups_coinMagnet] == achConsDict[AchCons.magnetic_powerUps]) {
                    achievementManager.CompleteAchievement(AchievementTitle.Magnetic);
                }
                if(achDict[AchVars.powerups_scoreMultiplier] == achConsDict[AchCons.aintNobodyGotTimeForThat_powerUps]) {
                    achievementManager.CompleteAchievement(AchievementTitle.AintNobodyGotTimeForThat);
                }
            }
        }

        public void PowerupEndingSoon(ActivePowerup pow) {
            // Only Invincibility acts here: the owner's model starts blinking.
            switch(pow.type) {
                case PowerUpTypes.CoinMagnet:
                    break;
                case PowerUpTypes.DoubleCoin:
                    break;
                case PowerUpTypes.ScoreMultiplier:
                    break;
                case PowerUpTypes.Invincibility:
                    if(IsOwner)
                        charManager.GetActiveCharModelHelper().StartBlinkInvincibility();
                    break;
            }
        }

        public void GameOver(GameOverType gameOverType) {
            // Stops the riding effects and, on a quit over a grind, the sparks. It then stops any
            // slide timer, ends all powerups and clears the jump without landing achievements.
            if(wasOnSnow) {
                setSnowEffects(false);
            }

            if(gameOverType == GameOverType.Quit) { // otherwise the grind stays...
                if(prevHitTransform != null && prevHitTransform.tag.Contains("Grind")) {
                    ParticleSystem.EmissionModule sparkEmission = grindSparkles.emission;
                    if(sparkEmission.enabled) {
                        sparkEmission.enabled = false;
                    }
                }
            }
            if(IsSliding) {
                StopCoroutine(slideRoutine);
            }
            thisPowerUpManager.DeactivateAll();
            ResetJumpParameters(false);

            // A rider that is still airborne stays active, so it keeps falling.
            isPlayerActive = InAir(); // for pit falling
        }

        private void GamePaused(bool paused) {
            // Pausing freezes the animator and stops the riding and grind effects; the grind sound
            // is stopped only in Active, since a crash also arrives here as a pause.
            if(paused) {
                m_Animator.enabled = false;
                if(wasOnSnow) {
                    setSnowEffects(false);
                }
                if(prevHitTransform != null && prevHitTransform.tag.Contains("Grind")) { // so it doesn't crash when grind not done yet
                    ParticleSystem.EmissionModule sparkEmission = grindSparkles.emission;
                    if(sparkEmission.enabled) {
                        sparkEmission.enabled = false;
                    }
                    if(gameManager.gameState == GameState.Active) { // don't redo sound if this 'pause' is actually crash
                        audioManager.StopSoundEffect(prevHitTransform.transform.tag.Contains("GrindNoSnow") ? SoundEffects.GrindNoSnow : SoundEffects.GrindSnow);
                    }
                }
            }
            else if(gameManager.gameState != GameState.Active)
            {
                // Resumed during the countdown: the ride down the start ramp, whose end starts the rider, needs the animator.
                m_Animator.enabled = true;
            }
            else
            {
                // Resuming in Active restores the animator, the riding effects and, over a grind,
                // the sparks and sound.
                m_Animator.enabled = true;

                if(!wasOnSnow) {
                    setSnowEffects(true);
                }

                if(prevHitTransform != null && prevHitTransform.tag.Contains("Grind")) {
                    ParticleSystem.EmissionModule sparkEmission = grindSparkles.emission;
                    if(!sparkEmission.enabled) {
                        sparkEmission.enabled = true;
                    }
                    if(gameManager.gameState == GameState.Active) { // don't redo sound if this 'unpause' is actually revive
                        audioManager.PlaySoundEffect(prevHitTransform.transform.tag.Contains("GrindNoSnow") ? SoundEffects.GrindNoSnow : SoundEffects.GrindSnow);
                    }
                }
            }

            if(IsSliding) {
                // A slide in progress is stopped on pause, and its duration is recomputed;
                // resuming starts DoSlide again with that duration.
                if(paused) {
                    StopCoroutine(slideRoutine);
                    slideData.CalcuateNewDuration();
                }
                else {
                    slideRoutine = StartCoroutine(DoSlide());
                }
            }

            // Pause freezes the rider only in StartAnimation or later states.
            if(gameManager.gameState >= GameState.StartAnimation) {
                // This compares enum values, so it depends on the declaration order of GameState.
                // Before StartAnimation, a pause leaves the rider's activity unchanged.
                isPlayerActive = !paused;
            }
        }
        
        IEnumerator Ach_SetAndResetAfter(AchVars achVar, int newStatus, float delay) {
            // Sets the value, then sets it to 0 after the delay regardless of later changes. A
            // second run of this on the same key resets at the first run's time.
            achDict[achVar] = newStatus;
            yield return new WaitForSeconds(delay);
            achDict[achVar] = 0;
        }

        private void LaneChanged() {
            // New StayInTrack start point on every lane arrival.
            achDict[AchVars.distance_tempSlotChange] = (int)TotalMoveDistance;
        }

        /// <summary>
        /// Slots 0 to 3 map to CoinMagnet, DoubleCoin, ScoreMultiplier and Invincibility in
        /// ActivatePowerUp; the array is rebuilt on each reset other than from the menu.
        /// </summary>
        bool[] usedPowerUps = new bool[Enum.GetValues(typeof(PowerUpTypes)).Length - 1];  // which powerups were used in this run
        public void TestBoostFunction1() {
            // With no current lead, +12.5 raises the speed by 31%. The other test values give 2×
            // for +40, 4× for +120, and the half-speed floor for -20.5.
            TargetOffsetDist += 12.5f;
        }

        public void TestBoostFunction2() {
            TargetOffsetDist += 40;
        }

        public void TestBoostFunction3() {
            TargetOffsetDist += 120f;
        }

        public void TestBoostFunction4() {
            TargetOffsetDist -= 20.5f;
        }

        public void CrossedFinishLine(float finalTime, bool rpc) {
            // Stops this rider's updates and stores its time; a time received from another player
            // is also printed.
            isPlayerActive = false;
            MultiplayerFinishTime = finalTime;
            if(rpc) {
                print("other finalTime " + finalTime);
            }
        }

        public void RPC_Receive_PlayerMove(float remoteTargetOffset, float remoteUnscaledOffset) {
            // On a remote rider the setter sends nothing, so this only stores the owner's target
            // lead and time offset for PlayerSpeedUpdate.
            TargetOffsetDist = remoteTargetOffset;
            _unscaledOffset = remoteUnscaledOffset;
        }
    }
}
