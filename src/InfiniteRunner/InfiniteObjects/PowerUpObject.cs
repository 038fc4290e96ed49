/*
 * A power-up pickup. Each time it is enabled it rolls against appearanceChance and hides itself on
 * a miss. On a player trigger, the player controller activates the power-up, even for a player
 * that is not the owner. Only the owner's pickup plays the matching sound, and the pickup is
 * hidden only when offline.
 */
using InfiniteRunner.Game;
using InfiniteRunner.Player;
using UnityEngine;

namespace InfiniteRunner.InfiniteObjects
{
    [RequireComponent(typeof(Collider))]
    public class PowerUpObject : CollidableObject
    {
        public PowerUpTypes powerUpType;
        
        [Range(0f, 1f)]
        public float appearanceChance = 1.0f;

        public override void Awake()
        {
            base.Awake();
            objectType = ObjectType.PowerUp;
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == _Cn.layer_Player)
            {
                PlayerController pc = other.transform.GetComponent<PlayerController>();
                
                if (pc != null)
                    pc.ActivatePowerUp(powerUpType, true);
                
                if (pc != null && pc.IsOwner)
                {
                    AudioManager.instance.PlaySoundEffect(GetSoundEffect());
                    
                    // Online the pickup stays visible after collection.
                    if(!GameManager.network.IsOnline)
                        ToggleFirstChildAndCollider(false);
                }
            }
        }

        public override void OnEnable()
        {
            // On a failed roll base.OnEnable is skipped and the child and collider are turned off,
            // so nothing can be collected.
            if (Random.value > appearanceChance)
            {
                ToggleFirstChildAndCollider(false);
                return;
            }
            
            base.OnEnable();
            ToggleFirstChildAndCollider(true);
        }

        private SoundEffects GetSoundEffect()
        {
            // Only four power-up types have a sound; every other type returns None.
            switch (powerUpType)
            {
                case PowerUpTypes.CoinMagnet:
                    return SoundEffects.magnetCollection;
                case PowerUpTypes.Invincibility:
                    return SoundEffects.wingsCollection;
                case PowerUpTypes.DoubleCoin:
                    return SoundEffects.doubleCoinCollection;
                case PowerUpTypes.ScoreMultiplier:
                    return SoundEffects.doubleScoreCollection;
                default:
                    return SoundEffects.None;
            }
        }
    }
}
