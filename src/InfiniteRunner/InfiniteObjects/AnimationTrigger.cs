/*
 * Drives the animations of a pooled world object. On each enable, a random roll against chance
 * decides whether it plays a starting animation and polls every 0.1 seconds for the player. When
 * the player comes within a speed-scaled distance, it plays a trigger animation, optionally a
 * numbered variant, and can play a 3D sound. Animator speed follows the player's speed multiplier
 * and drops to zero while the GameManager pause event reports a pause. The local pose saved in
 * Awake is put back on every disable.
 */
using System.Collections;
using UnityEngine;

namespace InfiniteRunner.InfiniteObjects
{
    public class AnimationTrigger : MonoBehaviour
    {
        Vector3 startRotationLocal;
        Vector3 startPositionLocal;
        Animator m_Animator;
        /// <summary>
        /// Sets how much of the player's speed gain carries into the trigger range and the animator
        /// speed; at 0.5 only half of it does.
        /// </summary>
        private const float difficultyRatio = 0.5f;

        public string startingAnimationName;
        public string triggerAnimationName;
        public int triggerAnimationStartIndex;
        public int triggerAnimationEndIndex;
        /// <summary>
        /// Compared against a squared distance, so it holds the radius squared: 25 means 5 units
        /// before the speed scaling.
        /// </summary>
        public float startMoveSquaredDistance;
        /// <summary>
        /// Probability in 0..1 tested against Random.value on each enable, so a pooled object rolls
        /// again every time it is reused.
        /// </summary>
        public float chance;
        /// <summary>
        /// Normalized start time passed to Animator.Play for both the starting and the trigger
        /// animation.
        /// </summary>
        public float animOffset;

        Sound3D sound3D;
        public bool playSound3D = false;

        void Awake()
        {
            // Saved once in Awake, before any disable, and restored on every disable, so a pooled
            // object returns to its placed pose.
            startRotationLocal = transform.localEulerAngles;
            startPositionLocal = transform.localPosition;

            m_Animator = GetComponent<Animator>();

            if (playSound3D)
            {
                sound3D = GetComponent<Sound3D>();
            }
        }

        void Start()
        {
            Game.GameManager.instance.OnPauseGame += GamePaused;
        }

        void OnDestroy()
        {
            Game.GameManager.instance.OnPauseGame -= GamePaused;
        }

        void OnEnable()
        {
            if (Random.value <= chance)
            {
                // An empty name skips that step, so an object can have only a starting animation,
                // only a trigger animation, or both.
                if (startingAnimationName != string.Empty)
                {
                    ActivateStartAnimation();
                }
                if (triggerAnimationName != string.Empty)
                {
                    // Deactivating the GameObject stops this coroutine, so an object that is
                    // pooled away before the player arrives never triggers.
                    StartCoroutine(CheckForRange());
                }
            }
        }

        public void OnDisable()
        {
            transform.localEulerAngles = startRotationLocal;
            transform.localPosition = startPositionLocal;
        }

        IEnumerator CheckForRange()
        {
            // Polls instead of checking every frame and ends after the first hit, so each enable
            // plays the trigger animation at most once.
            while (true)
            {
                if (IsPlayerInRange())
                {
                    ActivateTriggerAnimation();

                    if (playSound3D && sound3D != null)
                    {
                        sound3D.PlaySound();
                    }
                    yield break;
                }

                yield return new WaitForSeconds(0.1f);
            }
        }

        bool IsPlayerInRange()
        {
            // difficulty is 1 plus half the 0to1 multiplier. With a multiplier of 0.6, difficulty
            // is 1.3 and the squared threshold is multiplied by 1.69, so a range of 10 units grows
            // to 13.
            float difficulty = 1f + Player.PlayerController.instance.GetCurrentSpeedMultiplier0to1() * difficultyRatio;

            Vector3 otherPos = Player.PlayerController.instance.transform.position;

            // Online, the distance is measured to the position from GetFirstPlayerPos instead of
            // to the local player.
            if (Game.GameManager.network != null && Game.GameManager.network.IsOnline)
            {
                otherPos = Game.GameManager.instance.GetFirstPlayerPos();
            }

            if ((transform.position - otherPos).sqrMagnitude < startMoveSquaredDistance * Mathf.Pow(difficulty, 2f))
            {
                return true;
            }

            return false;
        }

        void ActivateStartAnimation()
        {
            if (m_Animator != null && Player.PlayerController.instance != null)
            {
                m_Animator.Play(Animator.StringToHash(startingAnimationName), 0, animOffset);
                // Only half of the speed gain above 1 is applied: a multiplier of 1.6 gives an
                // animator speed of 1.3.
                float animSpeedMult = 1f + (Player.PlayerController.instance.GetCurrentSpeedMultiplier() - 1f) * difficultyRatio;
                m_Animator.speed = animSpeedMult;
            }
        }

        void ActivateTriggerAnimation()
        {
            if (m_Animator != null && Player.PlayerController.instance != null)
            {
                string animationName = triggerAnimationName;
                // A variant is picked only for a non-negative, ordered range. The integer
                // Random.Range excludes its maximum, hence the +1: the name Hit with range 1..3
                // plays Hit1, Hit2 or Hit3.
                if (triggerAnimationStartIndex >= 0 && triggerAnimationEndIndex >= 0 && triggerAnimationEndIndex >= triggerAnimationStartIndex)
                {
                    // Choose one of the many animations
                    animationName = animationName + Random.Range(triggerAnimationStartIndex, triggerAnimationEndIndex + 1).ToString();
                }

                int anim = Animator.StringToHash(animationName);
                m_Animator.Play(anim, 0, animOffset);
                float animSpeedMult = 1f + (Player.PlayerController.instance.GetCurrentSpeedMultiplier() - 1f) * difficultyRatio;
                m_Animator.speed = animSpeedMult;
            }
        }

        void GamePaused(bool paused)
        {
            // Returns early when Awake found no Animator on this object.
            if (m_Animator == null)
            {
                Debug.LogWarning("Weird error with animator, probably because of pool.");
                return;
            }

            if (paused)
            {
                // Speed 0 freezes the animator. Unpausing recomputes the speed from the current
                // multiplier rather than from a saved value.
                m_Animator.speed = 0;
            }
            else
            {
                float animSpeedMult = 1f + (Player.PlayerController.instance.GetCurrentSpeedMultiplier() - 1f) * difficultyRatio;
                m_Animator.speed = animSpeedMult;
            }
        }
    }
}
