using UnityEngine;

namespace InfiniteRunner.InfiniteObjects
{
    public class CoinGroup : CollidableObject
    {
        [SerializeField] private CoinPoolType coinType;
        [Range(0f, 1f)] public float appearanceChance = 1f;

        GameObject coinPool = null;

        public override void Awake()
        {
            base.Awake();
        }

        public override void OnEnable()
        {
            // When the roll fails, no group is taken and coinPool stays null. base.OnEnable is
            // skipped too, so no alternate position is rolled.
            if (Random.value > appearanceChance)
            {
                return;
            }

            coinPool = CoinPool.instance.GetCoins(coinType);
            coinPool.transform.parent = thisTransform;
            coinPool.transform.localPosition = Vector3.zero;
            coinPool.SetActive(true);
            base.OnEnable();
        }

        public override void OnDisable()
        {
            if (coinPool != null)
            {
                // The group is returned later by the pool's coroutine. Dictionary.Add throws if
                // the same object is already queued.
                CoinPool.instance.PutBackDict.Add(coinPool, coinType);
                coinPool.SetActive(false);
                coinPool = null;
            }
            base.OnDisable();
        }

        public CoinPoolType GetCoinType()
        {
            return coinType;
        }
    }
}
