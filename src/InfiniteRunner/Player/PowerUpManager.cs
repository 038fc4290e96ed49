/*
 * Keeps a fixed pool of three ActivePowerup slots for the PlayerController on the same object. It
 * routes pickups, pause events and timer callbacks to these slots. A pickup of a type already
 * running refreshes that slot; otherwise the first idle slot takes it, with an in-game UI element
 * only when this player is the owner. The slots report back through DeactivatePowerup and
 * PowerupEndingSoon, which pass on to the player. KeyToPowerUp maps a key string to a type by
 * substring.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InfiniteRunner.Player
{
    using Game;

    public class PowerUpManager : MonoBehaviour
    {
        /// <summary>
        /// Every ActivePowerup starts and stops its coroutines on this instance, including the
        /// slots of managers that did not set it.
        /// </summary>
        public static PowerUpManager instance;

        PlayerController thisPlayer;

        Callback m_callbackEndNow;
        Callback m_callbackEndSoon;

        List<ActivePowerup> powerupPool = new List<ActivePowerup>();

        GameManager gameManager;

        void Awake()
        {
            // The first manager to wake is the local player's; an opponent's rider has one too.
            if (instance == null)
                instance = this;
            // Both callbacks are built once and shared by all slots; each slot passes itself back
            // so the manager knows which one is ending.
            m_callbackEndNow = new Callback(DeactivatePowerup);
            m_callbackEndSoon = new Callback(PowerupEndingSoon);
        }

        void Start()
        {
            gameManager = GameManager.instance;
            thisPlayer = GetComponent<PlayerController>();

            gameManager.OnPauseGame += GamePaused;

            // Create maximum three powerup managers
            for (int i = 0; i < 3; i++)
            {
                // With only three slots, a fourth distinct type picked up while three others run
                // finds no idle slot and is dropped.
                powerupPool.Add(new ActivePowerup(m_callbackEndNow, m_callbackEndSoon));
            }
        }

        private void OnDisable()
        {
            gameManager.OnPauseGame -= GamePaused;
        }

        // Re-enabled after Start: the pause handler OnDisable removed is added again.
        private void OnEnable()
        {
            // On the first enable Start has not run yet and gameManager is null, so the
            // subscription is left to Start.
            if (gameManager != null)
                gameManager.OnPauseGame += GamePaused;
        }

        public bool IsPowerUpActive(PowerUpTypes powerUpType)
        {
            foreach (ActivePowerup ap in powerupPool)
            {
                if (ap.IsActive() && ap.type == powerUpType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Callers check IsPowerUpActive first; if no slot matches, this falls back to the first
        /// slot.
        /// </summary>
        public ActivePowerup GetPowerUpActive(PowerUpTypes powerUpType)
        {
            foreach (ActivePowerup ap in powerupPool)
            {
                if (ap.IsActive() && ap.type == powerUpType)
                {
                    return ap;
                }
            }
            // Should not happend
            return powerupPool[0];
        }

        public void ActivatePowerup(PowerUpTypes powerUpType)
        {
            // Picking up a type that is already running restarts its timer at full length instead
            // of taking a second slot.
            if (IsPowerUpActive(powerUpType))
            {
                ActivePowerup ap = GetPowerUpActive(powerUpType);
                ap.Refresh();
            }
            else
            {
                GameObject pUI = null;
                // Only the owning player gets a UI element; other players' slots run the countdown
                // branch that has no UI.
                if (thisPlayer.IsOwner)
                {
                    pUI = Game.GUI.CanvasLogicInGame.instance.GetPowerUpUI(powerUpType);
                }

                // We find available slot and activate powerup
                foreach (ActivePowerup ap in powerupPool)
                {
                    // The first idle slot takes the powerup; if none is idle, nothing is
                    // activated.
                    if (!ap.IsActive())
                    {
                        ap.ActivatePowerup(powerUpType, pUI);
                        break;
                    }
                }
            }
        }

        // Powerup is ending soon, trigger an event
        public void PowerupEndingSoon(ActivePowerup pow)
        {
            thisPlayer.PowerupEndingSoon(pow);

        }

        // Powerup ended
        public void DeactivatePowerup(ActivePowerup pow)
        {
            pow.DeactivatePowerup(thisPlayer);
        }

        // Player died, shut off all powerups
        public void DeactivateAll()
        {
            // Runs on idle slots too, so each slot calls ActivatePowerUp(type, false), with None
            // for the idle ones.
            foreach (ActivePowerup ap in powerupPool)
            {
                ap.DeactivatePowerup(thisPlayer);
            }
        }

        // If game is paused, we stop the powerups
        void GamePaused(bool paused)
        {
            foreach (ActivePowerup ap in powerupPool)
            {
                // Idle slots are skipped so that unpausing does not start countdowns in empty
                // slots.
                if (ap.IsActive())
                {
                    ap.OnGamePaused(paused);
                }
            }
        }

        // Helpers
        public static PowerUpTypes KeyToPowerUp(string key)
        {
            // Checked in this order by substring, so a key containing both MAGNET and MULTIPLIER
            // gives ScoreMultiplier; a key matching none gives None.
            if (key.Contains("INVINCIBILITY"))
            {
                return PowerUpTypes.Invincibility;
            }
            if (key.Contains("MULTIPLIER"))
            {
                return PowerUpTypes.ScoreMultiplier;
            }
            if (key.Contains("DOUBLECOIN"))
            {
                return PowerUpTypes.DoubleCoin;
            }
            if (key.Contains("MAGNET"))
            {
                return PowerUpTypes.CoinMagnet;
            }
            return PowerUpTypes.None;
        }
    }
}
