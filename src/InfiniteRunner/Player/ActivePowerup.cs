/*
 * Runs one timed powerup slot. ActivatePowerup stores the type and UI, reads the duration from
 * DataManager and starts a countdown coroutine hosted on PowerUpManager.instance. The countdown
 * drains the UI image's fill and fires the ending-soon callback once below 1.25 seconds. At zero
 * it fires the end callback, which in PowerUpManager calls DeactivatePowerup to stop the timer,
 * hide the UI and tell the player the powerup is over. Pausing stops the coroutine, and unpausing
 * starts a new one from the remaining time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace InfiniteRunner.Player
{
    using InfiniteRunner.Game;

    // A class to manage a "AcitivePowerup"
    public class ActivePowerup
    {
        public PowerUpTypes type;
        /// <summary>
        /// A non-null handle marks the slot as in use. Pausing stops the coroutine but keeps the
        /// handle, so a paused slot still counts as active and is resumed.
        /// </summary>
        Coroutine coroutine = null;
        /// <summary>
        /// Holds the remaining seconds and is shared by every run of RunPowerup, so a resumed run
        /// continues where the paused one stopped.
        /// </summary>
        CoroutineData coroutineDate;
        Callback callbackEndNow;
        Callback callbackEndSoon;
        GameObject powerupUI = null;
        bool endingSoon = false;

        public ActivePowerup(Callback cNow, Callback cSoon)
        {
            type = PowerUpTypes.None;
            coroutine = null;
            coroutineDate = new CoroutineData();
            callbackEndNow = cNow;
            callbackEndSoon = cSoon;
            powerupUI = null;
        }

        // We start a powerup
        public void ActivatePowerup(PowerUpTypes t, GameObject pUI)
        {
            type = t;
            if (pUI != null)
            {
                powerupUI = pUI;
                powerupUI.SetActive(true);
            }

            coroutineDate.duration = DataManager.instance.GetPowerUpLength(type);
            // Started on PowerUpManager.instance because this plain class cannot host coroutines
            // itself.
            coroutine = PowerUpManager.instance.StartCoroutine(RunPowerup(true));
        }

        // We extend an already running powerup
        public void Refresh()
        {
            // Refresh resets the remaining time to the full length and restarts the countdown with
            // a full bar.
            coroutineDate.duration = DataManager.instance.GetPowerUpLength(type);
            endingSoon = false;
            if (coroutine != null)
            {
                PowerUpManager.instance.StopCoroutine(coroutine);
            }
            coroutine = PowerUpManager.instance.StartCoroutine(RunPowerup(true));
        }

        // We run the powerup
        public IEnumerator RunPowerup(bool fresh)
        {
            if (powerupUI != null)
            {
                float fullDuration = DataManager.instance.GetPowerUpLength(type);

                // Expects the first child of the UI object to carry the Image used as the fill
                // bar.
                Image powerupSlider = powerupUI.transform.GetChild(0).GetComponent<Image>();
                if (fresh)
                {
                    // A resumed run (fresh false) keeps the current fill, so the bar does not jump
                    // back to full after a pause.
                    powerupSlider.fillAmount = 1f;
                }
                while (coroutineDate.duration > 0)
                {
                    coroutineDate.duration -= Time.deltaTime;
                    // Drains 1/fullDuration per second, so the bar and the countdown reach zero
                    // together; a 10 second powerup loses 0.1 fill per second.
                    powerupSlider.fillAmount -= Time.deltaTime * (1f / fullDuration);

                    // Check if about to end
                    if (!endingSoon && coroutineDate.duration < 1.25f)
                    {
                        // The flag makes the warning fire once per countdown; Refresh clears it so
                        // that a refreshed powerup can warn again.
                        endingSoon = true;

                        callbackEndSoon(this);
                    }

                    yield return null;
                }
                // The end callback runs from inside this coroutine, and the handle is cleared by
                // the deactivation it leads to.
                callbackEndNow(this);
            }
            else
            {
                while (coroutineDate.duration > 0)
                {
                    coroutineDate.duration -= Time.deltaTime;
                    yield return null;
                }
                callbackEndNow(this);
            }
        }

        // Powerup ended
        public void DeactivatePowerup(PlayerController thisPlayer)
        {
            if (coroutine != null)
            {
                PowerUpManager.instance.StopCoroutine(coroutine);
                coroutine = null;
            }
            coroutineDate.duration = 0f;
            if (powerupUI != null)
            {
                powerupUI.SetActive(false);
                powerupUI = null;
            }

            // Call player manager to manage powerup event
            thisPlayer.ActivatePowerUp(type, false);
            // The type is cleared only after the player has been told which type ended.
            type = PowerUpTypes.None;
            endingSoon = false;
        }

        // If game is paused, we stop the powerup
        public void OnGamePaused(bool paused)
        {
            if (paused)
            {
                if (coroutine != null)
                {
                    PowerUpManager.instance.StopCoroutine(coroutine);
                }
            }
            else
            {
                // Starts a new coroutine from the saved remaining duration; the manager calls this
                // only for active slots.
                coroutine = PowerUpManager.instance.StartCoroutine(RunPowerup(false));
            }
        }

        // Helpers
        public bool IsActive()
        {
            return coroutine != null;
        }
    }
}
