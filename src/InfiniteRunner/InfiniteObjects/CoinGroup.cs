/*
 * Attaches a pooled coin arrangement of the configured CoinPoolType each time the object is
 * enabled, with the chance given by appearanceChance. When the object is disabled it hands the
 * arrangement back to CoinPool. Groups are taken with GetCoins and placed at this object's local
 * origin. They are returned by adding them to PutBackDict, which the pool drains later, and are
 * hidden immediately.
 */
using UnityEngine;

namespace InfiniteRunner.InfiniteObjects
{
    public class CoinGroup : CollidableObject
    {
        [SerializeField] private CoinPoolType coinType;
        [Range(0f, 1f)] public float appearanceChance = 1f;

        GameObject pooledCoins = null;

        public override void Awake()
        {
            base.Awake();
        }

        public override void OnEnable()
        {
            // When the roll fails, no group is taken and pooledCoins stays null. base.OnEnable is
            // skipped too, so no alternate position is rolled.
            if (Random.value > appearanceChance)
            {
                return;
            }

            pooledCoins = CoinPool.instance.GetCoins(coinType);
            pooledCoins.transform.parent = thisTransform;
            pooledCoins.transform.localPosition = Vector3.zero;
            pooledCoins.SetActive(true);
            base.OnEnable();
        }

        public override void OnDisable()
        {
            if (pooledCoins != null)
            {
                // Dictionary.Add throws if the same group is already waiting in PutBackDict, and
                // clearing pooledCoins afterwards stops a later disable from adding it a second
                // time.
                CoinPool.instance.PutBackDict.Add(pooledCoins, coinType);
                pooledCoins.SetActive(false);
                pooledCoins = null;
            }
            base.OnDisable();
        }

        public CoinPoolType GetCoinType()
        {
            return coinType;
        }
    }
}
