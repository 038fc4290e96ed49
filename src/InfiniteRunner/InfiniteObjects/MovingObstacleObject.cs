/*
 * An obstacle that waits until the player comes within a set distance and then moves along its own
 * local axes every physics step. When it appears, a chance roll decides whether it is armed. An
 * armed obstacle is first shifted along its path in proportion to the player's current speed, and
 * a coroutine polls the range every 0.1 s. Moving stops when the maximum distance is passed, the
 * game pauses or the player dies. GameManager events subscribed in Awake and removed in OnDestroy
 * drive pausing and revive repositioning.
 */
using System.Collections;
using InfiniteRunner.Game;
using InfiniteRunner.Player;
using UnityEngine;

namespace InfiniteRunner.InfiniteObjects
{
    public class MovingObstacleObject : ObstacleObject
    {
        public float startMoveSquaredDistance;
        public float forwardSpeedInitial;
        public float horizontalSpeedInitial;
        public float upSpeedInitial;
        public bool smoothSlow;
        public float maxMoveDistSqr;
        public bool playSound3D;

        /// <summary>
        /// Probability from 0 to 1 that the obstacle is armed when enabled; 1 arms it every time.
        /// </summary>
        public float chance = 1f;
        
        private float _startMoveDistance;
        private Vector3 moveVec;
        private float maxSecondsMoving;
        private bool moving;
        private bool movingBeforeEvent;
        private bool _canCollideWithPlayer;
        private bool armed;

        private PlayerController playerController;
        private GameManager gameManager;
        private Sound3D sound3D;

        public override void Awake()
        {
            base.Awake();
            if (playSound3D)
                sound3D = GetComponent<Sound3D>();
            gameManager = GameManager.instance;
            playerController = PlayerController.instance;

            _startMoveDistance = Mathf.Sqrt(startMoveSquaredDistance);

            moveVec = new Vector3(horizontalSpeedInitial, upSpeedInitial, forwardSpeedInitial);
            // Time needed to cover the maximum distance at the initial speed. For example,
            // maxMoveDistSqr 100 gives 10 units, and at speed magnitude 5 that is 2 s. With no
            // maximum distance, 999 s acts as no limit.
            maxSecondsMoving = maxMoveDistSqr > 0 ? Mathf.Sqrt(maxMoveDistSqr) / moveVec.magnitude : 999;

            gameManager.OnPauseGame += GamePaused;
            gameManager.OnPlayerDeath += OnPlayerDeath;
            gameManager.OnPlayerRevive += OnPlayerRevive;

        }

        public override void Orient(PlatformObject parent, Vector3 position, Quaternion rotation)
        {
            base.Orient(parent, position, rotation);

            // A start distance of zero means the obstacle moves without waiting for the player.
            moving = startMoveSquaredDistance == 0;
        }

        public override void OnEnable()
        {
            base.OnEnable();
			
            playerController = PlayerController.instance;
            // Without a player instance the obstacle is neither armed nor repositioned.
            if (playerController == null)
                return;

            moving = false;

            armed = Random.value <= chance;
            if (armed)
            {
                SetStartingPosition();
                
                _canCollideWithPlayer = true;
                StartCoroutine(CheckForRange());
            }
        }

        private void SetStartingPosition()
        {
            thisTransform.localPosition = startPositionLocal;
            // Starts the obstacle part of the way along its path, scaled by the speed multiplier.
            // For example, a start distance of 20 at forward speed 10 takes 2 s. With multiplier
            // 0.5 that becomes 1 s, capped by maxSecondsMoving, so it is moved by moveVec × 1.
            float secondsToCoverStartDistance = _startMoveDistance / playerController.GetForwardSpeedForCurrentDistance();
            float secondsToMove = Mathf.Min(maxSecondsMoving, secondsToCoverStartDistance * playerController.GetCurrentSpeedMultiplier0to1());
            thisTransform.Translate(moveVec * secondsToMove, Space.Self);
        }

        void OnDisable()
        {
            base.OnDisable();
            moving = false;
        }

        void OnDestroy()
        {
            // Unsubscribing stops GameManager from calling handlers on a destroyed object.
            gameManager.OnPauseGame -= GamePaused;
            gameManager.OnPlayerDeath -= OnPlayerDeath;
            gameManager.OnPlayerRevive -= OnPlayerRevive;
        }

        private IEnumerator CheckForRange()
        {
            // The loop also ends if something else sets moving, such as Orient or a revive.
            while (!moving)
            {
                if (IsPlayerInRange())
                {
                    moving = true;
                    
                    // The sound plays only if enabled on the object, a Sound3D component was
                    // found, and SFX audio is switched on in prefs.
                    if (playSound3D && sound3D != null && PlayerPrefsX.GetBool("prefs_playAudio_SFX"))
                        sound3D.PlaySound();

                    yield break;
                }
                
                yield return new WaitForSeconds(0.1f);
            }
        }

        private bool IsPlayerInRange()
        {
            var playerPos = playerController.transform.position;
            // Online, range is measured to GameManager's first player rather than to the local
            // controller.
            if (GameManager.network != null && GameManager.network.IsOnline)
                playerPos = gameManager.GetFirstPlayerPos();

            // The check fails while collisions with the player are turned off, which OnPlayerDeath
            // does.
            if (_canCollideWithPlayer && Vector3.Magnitude(thisTransform.position - playerPos) < _startMoveDistance)
                return true;

            return false;
        }

        public void FixedUpdate()
        {
            if (moving)
            {
                float curSqrDist = (thisTransform.localPosition - startPositionLocal).sqrMagnitude;

                // Motion stops for good once the squared offset from the start passes the limit;
                // it does not restart until range is checked again.
                if (maxMoveDistSqr > 0 && curSqrDist > maxMoveDistSqr)
                {
                    moving = false;
                    return;
                }

                // With no distance limit, sideways motion bounces between ±slotDistance by
                // clamping x and flipping the horizontal speed field.
                if (horizontalSpeedInitial != 0 && maxMoveDistSqr == 0)
                {
                    if (thisTransform.localPosition.x > _Cn.slotDistance)
                    {
                        Vector3 pos = thisTransform.localPosition;
                        pos.x = _Cn.slotDistance;
                        thisTransform.localPosition = pos;
                        horizontalSpeedInitial *= -1;
                    }
                    else if (thisTransform.localPosition.x < -_Cn.slotDistance)
                    {
                        Vector3 pos = thisTransform.localPosition;
                        pos.x = -_Cn.slotDistance;
                        thisTransform.localPosition = pos;
                        horizontalSpeedInitial *= -1;
                    }
                }

                float curForwardSpeed = this.forwardSpeedInitial, curHorizontalSpeed = this.horizontalSpeedInitial, curUpSpeed = this.upSpeedInitial;
                
                if (smoothSlow && maxMoveDistSqr != 0)
                {
                    // The ratio compares squared distances. Above 0.9 the speed shrinks linearly
                    // toward 0.01 of normal; for example, a progress of 0.95 gives |0.5| + 0.01 =
                    // 0.51.
                    float progress = curSqrDist / maxMoveDistSqr;

                    if (progress > 0.9f)
                    {
                        float slowDown = (1 - progress) * 10;
                        float multiplier = Mathf.Sqrt(slowDown * slowDown) + 0.01f;
                        curForwardSpeed *= multiplier;
                        curHorizontalSpeed *= multiplier;
                        curUpSpeed *= multiplier;
                    }
                }

                Vector3 speedVec = Vector3.zero;

                if (curForwardSpeed != 0)
                    speedVec.z = curForwardSpeed;
                if (curHorizontalSpeed != 0)
                    speedVec.x = curHorizontalSpeed;
                if (curUpSpeed != 0)
                    speedVec.y = curUpSpeed;

                // Speeds are per second in local space, so each physics step moves by speed ×
                // fixedDeltaTime.
                transform.Translate(speedVec * Time.fixedDeltaTime, Space.Self);
            }
        }

        private void OnPlayerRevive()
        {
            // Only armed, active obstacles are reset after a revive.
            if (isActiveAndEnabled && armed)
            {
                _canCollideWithPlayer = true;
                SetStartingPosition();

                if (IsPlayerInRange())
                {
                    // If the player is already in range, the obstacle is advanced as if it had
                    // started at the stretched start distance. For example, 20 × (1 + 0.5 × 0.4) =
                    // 24; with the player 14 away at speed 10, that is a further 1 s of movement.
                    float multiplier = 1 + playerController.GetCurrentSpeedMultiplier0to1() * _Cn.platformStretchFactor;
                    float maxDist = Mathf.Sqrt(startMoveSquaredDistance) * multiplier;
                    float distToPlayer = Vector3.Magnitude(thisTransform.position - playerController.transform.position);
                    float secondsToMove = (maxDist - distToPlayer) / PlayerController.instance.GetForwardSpeedForCurrentDistance();
                    thisTransform.Translate(moveVec * secondsToMove, Space.Self);

                    float curSqrDist = (thisTransform.localPosition - startPositionLocal).sqrMagnitude;
                    // Overshooting the range resets the obstacle and places it at exactly
                    // maxSecondsMoving along its path.
                    if (maxMoveDistSqr > 0 && curSqrDist > maxMoveDistSqr) //We move it straight to its max range if its too far from player
                    {
                        thisTransform.localPosition = startPositionLocal;
                        thisTransform.Translate(moveVec * maxSecondsMoving, Space.Self);
                    }

                    moving = true;
                }
                else
                {
                    // Out of range, it waits by polling again.
                    StartCoroutine(CheckForRange());
                }
            }
        }

        void OnPlayerDeath()
        {
            if (moving)
            {
                // Collision is also switched off, so the range check cannot restart movement until
                // a revive.
                moving = false;
                _canCollideWithPlayer = false;
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            moving = false;
        }

        private void GamePaused(bool paused)
        {
            if (paused)
            {
                // The state before the pause is saved and restored on resume.
                movingBeforeEvent = moving;
                moving = false;
            }
            else
            {
                moving = movingBeforeEvent;
            }
        }
    }
}
