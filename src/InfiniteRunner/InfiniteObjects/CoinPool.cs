/*
 * Keeps one queue of prebuilt coin arrangements for each CoinPoolType, built from the prefabs set
 * in the inspector, and hands them to CoinGroup. StartInit must be called after Awake. It fills
 * the queues and starts a coroutine that runs every 0.1 seconds, moving objects listed in
 * PutBackDict back into their queues under the pool's transform. Returns go only through
 * PutBackDict, so a returned group cannot be handed out again until the next coroutine pass. When
 * a queue is empty, GetCoins instantiates a new copy, so the pool can grow, and nothing here
 * destroys pooled objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InfiniteRunner.Game;

namespace InfiniteRunner.InfiniteObjects
{
    public class CoinPool : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so the most recently awakened pool is the one that callers reach.
        /// </summary>
        public static CoinPool instance;

        [SerializeField] private GameObject xshort = null;
        [SerializeField] private GameObject small = null;
        [SerializeField] private GameObject medium = null;
        [SerializeField] private GameObject large = null;
        [SerializeField] private GameObject bonusEntry = null;
        [SerializeField] private GameObject bonusExit = null;
        [SerializeField] private GameObject containerUp = null;
        [SerializeField] private GameObject ramp = null;
        [SerializeField] private GameObject halfPipe = null;
        [SerializeField] private GameObject jump = null;
        [SerializeField] private GameObject jumpUp = null;
        [SerializeField] private GameObject drop = null;
        [SerializeField] private GameObject left = null;
        [SerializeField] private GameObject right = null;

        /// <summary>
        /// Each queue holds only objects that are not currently handed out.
        /// </summary>
        private Queue<GameObject> l_xshort = new Queue<GameObject>();
        private Queue<GameObject> l_small = new Queue<GameObject>();
        private Queue<GameObject> l_medium = new Queue<GameObject>();
        private Queue<GameObject> l_large = new Queue<GameObject>();
        private Queue<GameObject> l_bonusEntry = new Queue<GameObject>();
        private Queue<GameObject> l_bonusExit = new Queue<GameObject>();
        private Queue<GameObject> l_containerUp = new Queue<GameObject>();
        private Queue<GameObject> l_ramp = new Queue<GameObject>();
        private Queue<GameObject> l_halfPipe = new Queue<GameObject>();
        private Queue<GameObject> l_jump = new Queue<GameObject>();
        private Queue<GameObject> l_jumpUp = new Queue<GameObject>();
        private Queue<GameObject> l_drop = new Queue<GameObject>();
        private Queue<GameObject> l_left = new Queue<GameObject>();
        private Queue<GameObject> l_right = new Queue<GameObject>();

        private Transform parent;
        /// <summary>
        /// Created once and reused for every wait in UpdateManually.
        /// </summary>
        private WaitForSeconds defaultWait;
        /// <summary>
        /// Filled by CoinGroup.OnDisable, then drained and cleared by UpdateManually; because keys
        /// are unique, one object can be listed only once per pass.
        /// </summary>
        public Dictionary<GameObject, CoinPoolType> PutBackDict = new Dictionary<GameObject, CoinPoolType>();
        
        private void Awake()
        {
            instance = this;
            parent = transform;
            defaultWait = new WaitForSeconds(.1f);
        }

        public void StartInit()
        {
            // The queues are filled before the return coroutine starts.
            Init();
            StartCoroutine(UpdateManually());
        }

        private void Init()
        {
            // Bonus entry and exit get one copy each, small, medium and large get eight each, and
            // the other nine types get three each, for 2 + 24 + 27 = 53 objects at start.
            l_bonusEntry.Enqueue(Instantiate(bonusEntry, parent));
            l_bonusExit.Enqueue(Instantiate(bonusExit, parent));

            for (int i = 0; i < 8; i++)
            {
                l_small.Enqueue(Instantiate(small, parent));
                l_medium.Enqueue(Instantiate(medium, parent));
                l_large.Enqueue(Instantiate(large, parent));
            }

            for (int i = 0; i < 3; i++)
            {   
                l_xshort.Enqueue(Instantiate(xshort, parent));
                l_containerUp.Enqueue(Instantiate(containerUp, parent));
                l_ramp.Enqueue(Instantiate(ramp, parent));
                l_halfPipe.Enqueue(Instantiate(halfPipe, parent));
                l_jump.Enqueue(Instantiate(jump, parent));
                l_jumpUp.Enqueue(Instantiate(jumpUp, parent));
                l_drop.Enqueue(Instantiate(drop, parent));
                l_left.Enqueue(Instantiate(left, parent));
                l_right.Enqueue(Instantiate(right, parent));
            }
        }

        public GameObject GetCoins(CoinPoolType type)
        {
            switch (type)
            {
                case CoinPoolType.XShort:   return GetCoins(xshort, l_xshort);
                case CoinPoolType.Small:    return GetCoins(small, l_small);
                case CoinPoolType.Medium:   return GetCoins(medium, l_medium);
                case CoinPoolType.Large:    return GetCoins(large, l_large);
                case CoinPoolType.BonusEntry:   return GetCoins(bonusEntry, l_bonusEntry);
                case CoinPoolType.BonusExit:    return GetCoins(bonusExit, l_bonusExit);
                case CoinPoolType.ContainerUp:  return GetCoins(containerUp, l_containerUp);
                case CoinPoolType.Ramp:         return GetCoins(ramp, l_ramp);
                case CoinPoolType.HalfPipe:     return GetCoins(halfPipe, l_halfPipe);
                case CoinPoolType.Jump:         return GetCoins(jump, l_jump);
                case CoinPoolType.JumpUp:       return GetCoins(jumpUp, l_jumpUp);
                case CoinPoolType.Drop:         return GetCoins(drop, l_drop);
                case CoinPoolType.Left:         return GetCoins(left, l_left);
                case CoinPoolType.Right:        return GetCoins(right, l_right);
            }
            // A type not listed in the switch yields null.
            return null;
        }

        private GameObject GetCoins(GameObject defaultObj, Queue<GameObject> pool)
        {
            if (pool.Count > 0)
            {
                return pool.Dequeue();
            }
            // An overflow copy has no parent until it comes back through PutBack, which places it
            // under the pool.
            return Instantiate(defaultObj);
        }

        private IEnumerator UpdateManually()
        {
            // The condition is checked again after each wait, so the loop ends once the pool
            // object is no longer active itself.
            while(gameObject.activeSelf)
            {
                if (PutBackDict.Count > 0)
                {
                    // The dictionary is cleared only after the loop, because changing a Dictionary
                    // during foreach throws.
                    foreach(KeyValuePair<GameObject, CoinPoolType> kvp in PutBackDict)
                    {
                        GameObject obj = kvp.Key;

                        switch (kvp.Value)
                        {
                            case CoinPoolType.XShort:   PutBack(obj, l_xshort);     break;
                            case CoinPoolType.Small:    PutBack(obj, l_small);      break;
                            case CoinPoolType.Medium:   PutBack(obj, l_medium);     break;
                            case CoinPoolType.Large:    PutBack(obj, l_large);      break;
                            case CoinPoolType.BonusEntry:   PutBack(obj, l_bonusEntry);     break;
                            case CoinPoolType.BonusExit:    PutBack(obj, l_bonusExit);      break;
                            case CoinPoolType.ContainerUp:  PutBack(obj, l_containerUp);    break;
                            case CoinPoolType.Ramp:         PutBack(obj, l_ramp);       break;
                            case CoinPoolType.HalfPipe:     PutBack(obj, l_halfPipe);   break;
                            case CoinPoolType.Jump:         PutBack(obj, l_jump);       break;
                            case CoinPoolType.JumpUp:       PutBack(obj, l_jumpUp);     break;
                            case CoinPoolType.Drop:         PutBack(obj, l_drop);       break;
                            case CoinPoolType.Left:         PutBack(obj, l_left);       break;
                            case CoinPoolType.Right:        PutBack(obj, l_right);      break;
                        }

                    }
                    PutBackDict.Clear();
                }
                yield return defaultWait;
            }
        }

        private void PutBack(GameObject obj, Queue<GameObject> pool)
        {
            // Destroyed Unity objects compare equal to null, so they are dropped instead of being
            // queued again.
            if (obj != null)
            {
                obj.transform.parent = parent;
                pool.Enqueue(obj);
            }
        }
    }
}
