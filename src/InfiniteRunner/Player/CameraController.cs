using UnityEngine;
using InfiniteRunner.Game;

namespace InfiniteRunner.Player
{
    /// <summary>
    /// Sits on the main camera. In the menu it keeps the pose the scene gave it; for a start it
    /// moves to the countdown pose at the top of the ramp, rides down behind the rider and then
    /// follows the rider. Through ordinary jumps it keeps its height; on ramp jumps
    /// (steadyHeight off) it rises with the rider. The animator's triggers are for art only.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        private enum CameraState { Menu, Countdown, RushDown, Follow }

        public static CameraController instance;

        public Camera thisCamera;
        public bool steadyHeight = true;

        /// <summary>
        /// Follow pose, relative to the rider; the camera follows the rider's side movement by
        /// sideFollow (1 = fully).
        /// </summary>
        public Vector3 followOffset = new Vector3(0f, 3.2f, -6f);
        public Vector3 followAngles = new Vector3(12f, 0f, 0f);
        public float sideFollow = 0.8f;
        /// <summary>
        /// Countdown pose, behind the rider waiting at the top of the start ramp.
        /// </summary>
        public Vector3 countdownPosition = new Vector3(0f, 11.5f, -16f);
        public Vector3 countdownAngles = new Vector3(15f, 0f, 0f);
        public float rushDownTime = 1.5f;
        /// <summary>
        /// How fast the camera closes in on its pose: the share left after one second is
        /// e^-followSharpness.
        /// </summary>
        public float followSharpness = 8f;
        public float shakeTime = 0.4f;
        public float shakeAmount = 0.25f;

        public Animator ThisAnimator { get; private set; }

        private Transform thisTransform;
        private Transform playerTransform;
        private CameraState state;

        private Vector3 menuPosition;
        private Vector3 menuAngles;
        private Vector3 currentPosition;
        private Vector3 currentAngles;
        private Vector3 rushFromPosition;
        private Vector3 rushFromAngles;
        private float rushTimer;
        private float laneX;

        private float verticalOffset;
        private float lastAdjustTime = -1f;
        private float shakeTimer;

        public void Awake()
        {
            instance = this;
            thisTransform = transform;
            if (thisCamera == null)
            {
                thisCamera = GetComponent<Camera>();
            }
            ThisAnimator = GetComponent<Animator>();
        }

        /// <summary>
        /// The pose the scene gave the camera is its menu pose.
        /// </summary>
        public void Start()
        {
            if (ThisAnimator == null)
            {
                ThisAnimator = GetComponent<Animator>();
            }

            menuPosition = thisTransform.position;
            menuAngles = thisTransform.rotation.eulerAngles;
            currentPosition = menuPosition;
            currentAngles = menuAngles;
            state = CameraState.Menu;
        }

        /// <summary>
        /// Takes the local rider. A revive puts the camera straight behind the rider and follows;
        /// any other start only notes the lane the rider starts in.
        /// </summary>
        public void SetPlayerAndPosition(GameStartFrom startFrom, SlotPosition slotPosition)
        {
            if (PlayerController.instance != null)
            {
                playerTransform = PlayerController.instance.transform;
            }
            laneX = (int)slotPosition * _Cn.slotDistance;

            if (startFrom == GameStartFrom.Revive)
            {
                verticalOffset = 0f;
                shakeTimer = 0f;
                state = CameraState.Follow;
                currentPosition = GetFollowPosition();
                currentAngles = followAngles;
                ApplyPose(Vector3.zero);
            }
        }

        public void StartCountdown()
        {
            state = CameraState.Countdown;
            SetTrigger("Countdown");
        }

        public void StartRushDownRamp()
        {
            state = CameraState.RushDown;
            rushFromPosition = currentPosition;
            rushFromAngles = currentAngles;
            rushTimer = 0f;
            SetTrigger("RushDownRamp");
        }

        public void StartGame()
        {
            state = CameraState.Follow;
            SetTrigger("StartGame");
        }

        public void Shake()
        {
            shakeTimer = shakeTime;
            SetTrigger("Shake");
        }

        /// <summary>
        /// Back to the menu; with resetPosition the camera jumps to its menu pose at once.
        /// </summary>
        public void ResetValues(bool resetPosition)
        {
            state = CameraState.Menu;
            steadyHeight = true;
            verticalOffset = 0f;
            shakeTimer = 0f;
            rushTimer = 0f;
            laneX = 0f;

            if (resetPosition)
            {
                currentPosition = menuPosition;
                currentAngles = menuAngles;
                ApplyPose(Vector3.zero);
            }
        }

        /// <summary>
        /// Called with the rider's height change of every jump step. With steadyHeight the change
        /// is kept out of the camera's height until the jump is over.
        /// </summary>
        public void AdjustVerticalOffset(float deltaY)
        {
            lastAdjustTime = Time.time;
            if (steadyHeight)
            {
                verticalOffset += deltaY;
            }
        }

        private void LateUpdate()
        {
            float deltaTime = Time.deltaTime;

            // After a jump, or on a ramp jump, the kept-out height eases back in.
            if (!steadyHeight || Time.time - lastAdjustTime > 0.1f)
            {
                verticalOffset *= Mathf.Exp(-followSharpness * deltaTime);
            }

            Vector3 targetPosition;
            Vector3 targetAngles;
            float blend = 1f - Mathf.Exp(-followSharpness * deltaTime);

            switch (state)
            {
                case CameraState.Countdown:
                    targetPosition = countdownPosition + Vector3.right * laneX;
                    targetAngles = countdownAngles;
                    break;
                case CameraState.RushDown:
                    rushTimer += deltaTime;
                    blend = 1f;
                    float t = rushDownTime > 0f ? Mathf.Clamp01(rushTimer / rushDownTime) : 1f;
                    // Eases in and out along the way down.
                    t = t * t * (3f - 2f * t);
                    targetPosition = rushFromPosition + (GetFollowPosition() - rushFromPosition) * t;
                    targetAngles = LerpAngles(rushFromAngles, followAngles, t);
                    break;
                case CameraState.Follow:
                    targetPosition = GetFollowPosition();
                    targetAngles = followAngles;
                    break;
                default:
                    targetPosition = menuPosition;
                    targetAngles = menuAngles;
                    break;
            }

            currentPosition = currentPosition + (targetPosition - currentPosition) * blend;
            currentAngles = LerpAngles(currentAngles, targetAngles, blend);

            Vector3 shake = Vector3.zero;
            if (shakeTimer > 0f)
            {
                shakeTimer -= deltaTime;
                float strength = shakeAmount * Mathf.Clamp01(shakeTimer / shakeTime);
                float phase = Time.time * 60f;
                shake = new Vector3(Mathf.Sin(phase), Mathf.Cos(phase * 1.3f), 0f) * strength;
            }

            ApplyPose(shake);
        }

        private Vector3 GetFollowPosition()
        {
            if (playerTransform == null)
            {
                return new Vector3(laneX * sideFollow, 0f, 0f) + followOffset;
            }

            Vector3 playerPosition = playerTransform.position;
            return new Vector3(playerPosition.x * sideFollow, playerPosition.y - verticalOffset, playerPosition.z) + followOffset;
        }

        private void ApplyPose(Vector3 shake)
        {
            thisTransform.position = currentPosition + shake;
            thisTransform.rotation = Quaternion.Euler(currentAngles);
        }

        private void SetTrigger(string trigger)
        {
            if (ThisAnimator != null)
            {
                ThisAnimator.SetTrigger(trigger);
            }
        }

        private static Vector3 LerpAngles(Vector3 from, Vector3 to, float t)
        {
            return new Vector3(Mathf.LerpAngle(from.x, to.x, t), Mathf.LerpAngle(from.y, to.y, t), Mathf.LerpAngle(from.z, to.z, t));
        }
    }
}
