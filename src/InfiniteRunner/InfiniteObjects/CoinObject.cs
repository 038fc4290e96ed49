/*
 * A single collectible coin that spins, flies toward the player when a magnet trigger touches it,
 * and reports the pickup to GameManager. Each coin adds itself to GameManager.AllCoins in Awake
 * and removes itself in OnDestroy, so the manager can reach every live coin. OnTriggerEnter only
 * sets the collect flag. Update then moves the coin each frame, and once it is near collectPoint
 * it credits the coin and deactivates it.
 */
using System.Collections.Generic;
using UnityEngine;
using SIS;
using InfiniteRunner.Game;
using InfiniteRunner.Player;

namespace InfiniteRunner.InfiniteObjects
{
    [RequireComponent(typeof(Collider))]
    public class CoinObject : CollidableObject
    {
        /// <summary>
        /// Units per second for MoveTowards; rotationSpeed below is in degrees per second.
        /// </summary>
        private const float collectSpeed = 16f;
        private const float rotationSpeed = 180f;
        [Range(0f, 1f)] public float appearanceChance = 1f;

        public CoinType coinType;

        [SerializeField]
        private bool isExtraCoin;
        private Vector3 collectPoint = Vector3.up;
        private bool collect;
        private bool collectedByMyPlayer;
        private GameManager gameManager;

        public override void Awake()
        {
            base.Awake();

            objectType = ObjectType.Coin;

            // The integer overload of Random.Range excludes its maximum, so the starting yaw is a
            // whole number from 0 to 359.
            thisTransform.localRotation = Quaternion.Euler(new Vector3(0f, Random.Range(0, 360), 0f));
            gameManager = GameManager.instance;
            gameManager.AllCoins.Add(this);
        }

        /// <summary>
        /// base.OnEnable is not called, so coins never take the alternate positions that
        /// CollidableObject rolls.
        /// </summary>
        public override void OnEnable()
        {
            if(coinType == CoinType.Primary && gameManager.DoubleCoinActive)
            {
                OnDoubleCoin(true);
            }
            if(coinType == CoinType.Secondary)
            {
                //secondary doubler   
                float chance = 1f;
                if (DBManager.isPurchased("iap_skipass_double"))
                    chance = 2f;
                    
                // With the purchase the threshold doubles: an appearanceChance of 0.4 becomes 0.8,
                // and any value of 0.5 or above always passes, because Random.value never exceeds
                // 1.
                if(Random.value > (appearanceChance * chance))
                {
                    Deactivate();
                    return;
                }
            }
        }

        public override void OnDisable()
        {
            base.OnDisable();
            // Non-extra coins whose renderer is off at disable time are passed to Activate, while
            // extra coins keep the renderer state that OnDoubleCoin gave them.
            if(!isExtraCoin && !thisRenderer.enabled)
            {
                Activate();
            }
        }

        private void OnDestroy()
        {
            gameManager.AllCoins.Remove(this);
        }

        public void Update()
        {
            if (!thisGameObject.activeSelf)
            {
                return;
            }
            
            // Only the spin stops while the game is paused; the collection movement below keeps
            // running.
            if (!gameManager.GamePaused)
            {
                thisTransform.Rotate(0f, rotationSpeed * Time.deltaTime, 0f);
            }

            if (collect)
            {
                // A squared distance of 0.15 means the coin counts as arrived within about 0.39
                // units of collectPoint.
                if ((thisTransform.localPosition - collectPoint).sqrMagnitude > 0.15f)
                {
                    thisTransform.localPosition = Vector3.MoveTowards(thisTransform.localPosition, collectPoint, collectSpeed * Time.deltaTime);
                }
                else
                {
                    // Only a pickup by the local owner is credited, and resetting the flag keeps
                    // the same coin from crediting twice.
                    if (collectedByMyPlayer)
                    {
                        gameManager.CoinCollected(1, isExtraCoin, coinType == CoinType.Primary);
                        collectedByMyPlayer = false;
                    }
                    collect = false;
                    Deactivate();
                }
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            if (!collect)
            {
                // The coin magnet layer pulls every coin, but the extra magnet layer pulls only
                // primary coins.
                if (other.gameObject.layer == _Cn.layer_CoinMagnet || (other.gameObject.layer == _Cn.layer_CoinExtraMagnet && coinType == CoinType.Primary))
                {
                    PlayerController pc = other.transform.parent.GetComponent<PlayerController>();
                    if (pc != null)
                    {
                        if (pc.IsOwner)
                        {
                            collectedByMyPlayer = true;
                            // Reparenting to the player makes collectPoint, one unit up in local
                            // space, follow the player; a coin pulled by another player moves
                            // toward that point in its current parent's space.
                            thisTransform.parent = other.transform.parent;
                        }
                    }

                    collect = true;
                }
            }
        }

        /// <summary>
        /// Extra coins are shown and made collidable only while doubling is on, and primary coins
        /// move 0.35 units toward negative local x from their start position, returning to it when
        /// doubling ends.
        /// </summary>
        public void OnDoubleCoin(bool active)
        {
            if (isExtraCoin)
            {
                if (thisCollider != null && thisRenderer != null)
                {
                    thisCollider.enabled = active;
                    thisRenderer.enabled = active;
                }
            }
            else if (coinType == CoinType.Primary)
            {
                if (active)
                {
                    Vector3 pos = startPositionLocal;
                    pos.x -= .35f;
                    thisTransform.localPosition = pos;
                }
                else
                {
                    thisTransform.localPosition = startPositionLocal;
                }
            }
        }
    }
}
