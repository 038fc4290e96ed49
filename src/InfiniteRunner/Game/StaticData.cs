using UnityEngine;

namespace InfiniteRunner.Game
{
    /// <summary>
    /// Designer data that does not change while the game runs: power-up lengths and upgrade
    /// costs per level, their titles and descriptions, the revive price and the prefabs the
    /// scene gives. Arrays are indexed by PowerUpTypes (CoinMagnet, DoubleCoin, ScoreMultiplier,
    /// Invincibility).
    /// </summary>
    public class StaticData : MonoBehaviour
    {
        public static StaticData instance;

        /// <summary>
        /// Base of the revive price: the n-th revive of a run costs base * 2^n * 2, at most 100,
        /// so base 5 gives 10, 20, 40, 80, 100.
        /// </summary>
        public int reviveSecondaryCoinCost = 5;

        public GameObject[] powerUpPrefabs;
        public GameObject chaseObjectPrefab;

        /// <summary>
        /// Level 0 is the power-up not upgraded; the shop sells the levels 1 to 4.
        /// </summary>
        private const int totalPowerUpLevels = 4;

        /// <summary>
        /// Seconds a power-up lasts, for levels 0 to 4.
        /// </summary>
        private static readonly float[][] powerUpLengths =
        {
            new float[] { 10f, 12f, 14f, 16f, 18f },
            new float[] { 10f, 12f, 14f, 16f, 18f },
            new float[] { 10f, 12f, 14f, 16f, 18f },
            new float[] { 8f, 10f, 12f, 14f, 16f }
        };

        /// <summary>
        /// Coins to upgrade from level 0, 1, 2 and 3 to the next level.
        /// </summary>
        private static readonly int[] powerUpCosts = { 1000, 3000, 6000, 10000 };

        private static readonly string[] powerUpTitles = { "Coin Magnet", "Double Coins", "Score Multiplier", "Wings" };

        private static readonly string[] powerUpDescriptions =
        {
            "Pulls the coins around you in.",
            "Puts an extra coin next to every coin.",
            "Doubles the points you score.",
            "Carries you through one crash."
        };

        /// <summary>
        /// Seconds a paraglide boost lasts.
        /// </summary>
        private const int paraglideBoostLength = 5;

        public void Awake()
        {
            instance = this;
        }

        public GameObject GetChaseObjectPrefab()
        {
            return chaseObjectPrefab;
        }

        public string GetPowerUpTitle(PowerUpTypes powerUpType)
        {
            return IsPowerUp(powerUpType) ? powerUpTitles[(int)powerUpType] : string.Empty;
        }

        public string GetPowerUpDescription(PowerUpTypes powerUpType)
        {
            return IsPowerUp(powerUpType) ? powerUpDescriptions[(int)powerUpType] : string.Empty;
        }

        public GameObject GetPowerUpPrefab(PowerUpTypes powerUpType)
        {
            if (!IsPowerUp(powerUpType) || powerUpPrefabs == null || (int)powerUpType >= powerUpPrefabs.Length)
            {
                return null;
            }
            return powerUpPrefabs[(int)powerUpType];
        }

        public float GetPowerUpLength(PowerUpTypes powerUpType, int level)
        {
            if (!IsPowerUp(powerUpType))
            {
                return 0f;
            }
            return powerUpLengths[(int)powerUpType][Mathf.Clamp(level, 0, totalPowerUpLevels)];
        }

        public int GetTotalPowerUpLevels()
        {
            return totalPowerUpLevels;
        }

        /// <summary>
        /// The price of the next level from the given one; -1 at the highest level.
        /// </summary>
        public int GetPowerUpCost(PowerUpTypes powerUpType, int level)
        {
            if (!IsPowerUp(powerUpType) || level < 0 || level >= totalPowerUpLevels)
            {
                return -1;
            }
            return powerUpCosts[level];
        }

        public int GetParaglideBoostLength()
        {
            return paraglideBoostLength;
        }

        private static bool IsPowerUp(PowerUpTypes powerUpType)
        {
            return powerUpType >= PowerUpTypes.CoinMagnet && powerUpType < PowerUpTypes.None;
        }
    }
}
