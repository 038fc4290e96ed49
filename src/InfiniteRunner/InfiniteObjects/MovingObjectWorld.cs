/*
 * Moves a world object at a constant velocity along its own axes once the player comes within
 * range, and puts it back at its start when disabled. Each enable rolls against chance; on success
 * a coroutine checks the squared distance to the player every 0.1 s and sets moving, which Update
 * then acts on. Movement stops when the object passes maxMoveDistSqr from its start position, on
 * player death, and during a pause. On resume, the moving state saved at pause time is restored.
 */
using InfiniteRunner.Game;
using InfiniteRunner.Player;
using System.Collections;
using UnityEngine;

namespace InfiniteRunner.InfiniteObjects
{
    public class MovingObjectWorld : MonoBehaviour
    {
        /// <summary>
        /// Compared with a squared distance, so enter the radius squared: 20 units is 400.
        /// </summary>
        [SerializeField] private int distanceToPlayerSqr;
        /// <summary>
        /// Squared limit on how far the object may move from its start position; zero or less means
        /// no limit.
        /// </summary>
        [SerializeField] private int maxMoveDistSqr;
        [SerializeField] private Vector3 speed;

        private Vector3 startPosition;

        private bool willActivate;
        private bool moving;
        private PlayerController playerController;

        private bool movingBeforePause;

        /// <summary>
        /// Chance of activating on each enable; Random.value lies in [0,1], so 1 activates on every
        /// enable.
        /// </summary>
        [SerializeField]
        private float chance = 1.0f;

        private void Awake()
        {
            // Subscribed in Awake and removed in OnDestroy, so the handlers stay attached across
            // disable and enable.
            GameManager.instance.OnPauseGame += GamePaused;
            GameManager.instance.OnPlayerDeath += OnPlayerDeath;

            startPosition = transform.localPosition;
        }

        private void OnEnable()
        {
            // Without a player this enable is skipped. It tries again on the next enable.
            if (playerController == null)
            {
                playerController = PlayerController.instance;
                if (playerController == null)
                {
                    return;
                }
            }

            willActivate = false;
            moving = false;
            if (UnityEngine.Random.value <= chance)
            {
                willActivate = true;
                StartCoroutine(CheckForRange());
            }
        }

        private void OnDisable()
        {
            // Restores the local position so that the next enable starts moving from the same
            // spot.
            transform.localPosition = startPosition;
        }

        private void OnDestroy()
        {
            GameManager.instance.OnPauseGame -= GamePaused;
            GameManager.instance.OnPlayerDeath -= OnPlayerDeath;
        }

        private IEnumerator CheckForRange()
        {
            // The loop ends once moving is set, so each enable starts movement at most once; later
            // stops are not undone by it.
            while (moving == false)
            {
                float dist = (transform.position - playerController.transform.position).sqrMagnitude;
                if (dist < distanceToPlayerSqr)
                    moving = true;

                yield return new WaitForSeconds(.1f);
            }
        }

        private void Update()
        {
            if (moving && willActivate)
            {
                transform.Translate(speed * Time.deltaTime);

                if (maxMoveDistSqr > 0)
                {
                    // Example: with a limit of 100, movement stops once the object is more than 10
                    // units from its start.
                    float movedDistSqr = (transform.localPosition - startPosition).sqrMagnitude;
                    if (movedDistSqr > maxMoveDistSqr)
                        moving = false;
                }
            }
        }

        private void OnPlayerDeath()
        {
            if (moving == true)
            {
                moving = false;
            }
        }

        /// <summary>
        /// Saves moving on pause and restores it on resume, so an object that had already stopped
        /// stays stopped.
        /// </summary>
        private void GamePaused(bool paused)
        {
            if (paused == true)
            {
                movingBeforePause = moving;
                moving = false;
            }
            else
            {
                moving = movingBeforePause;
            }
        }
    }
}
