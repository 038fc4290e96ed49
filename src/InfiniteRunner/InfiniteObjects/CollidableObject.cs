/*
 * Base for objects along the track that can take one of up to two alternate offsets from their
 * start position, and that can switch their first child and collider together. Awake runs Init,
 * records the start parent and lists every nonzero alternate offset. OnEnable picks uniformly
 * between the start position and each offset, but only when a network object exists and the game
 * is offline. OnDisable puts the object back at startPositionLocal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InfiniteRunner.Game;

namespace InfiniteRunner.InfiniteObjects
{
    public class CollidableObject : InfiniteObject
    {
        private List<Vector3> altRelPositions = new List<Vector3>(2);

        public bool deactivateOnlyFirstChild;
        public Vector3 altRelPos1;
        public Vector3 altRelPos2;
        
        public virtual void Awake()
        {
            Init();

            SetStartParent(thisTransform.parent);

            // A zero vector marks an unused slot, so an offset of exactly zero can never be
            // listed.
            if (altRelPos1 != Vector3.zero)
            {
                altRelPositions.Add(altRelPos1);
            }
            if (altRelPos2 != Vector3.zero)
            {
                altRelPositions.Add(altRelPos2);
            }
        }

        public virtual void OnEnable()
        {
            if (GameManager.network == null)
            {
                return;
            }

            if (altRelPositions.Count > 0)
            {
                if (GameManager.network.IsOnline == false)
                {
                    // With two offsets, outcomeCount is 3: a pick of 0 or 1 applies that offset,
                    // and a pick of 2 keeps the start position, each with a one-in-three chance.
                    int outcomeCount = 1 + altRelPositions.Count;
                    int pick = Random.Range(0, outcomeCount);
                    if (pick < altRelPositions.Count)
                    {
                        thisTransform.localPosition = startPositionLocal + altRelPositions[pick];
                    }
                }
            }
        }

        public virtual void OnDisable()
        {
            thisTransform.localPosition = startPositionLocal;
        }

        public override void SetParent(Transform parent)
        {
            base.SetParent(parent);

            CollidableObject[] colls = null;

            // Every CollidableObject under each child, nested ones included, takes this transform
            // as its start parent.
            for(int i = 0; i < thisTransform.childCount; i++)
            {
                colls = thisTransform.GetChild(i).GetComponentsInChildren<CollidableObject>();

                for(int j = 0; j < colls.Length; j++)
                {
                    colls[j].SetStartParent(thisTransform);
                }
            }
        }

        /// <summary>
        /// Coroutine that waits waitFor seconds before switching the first child and collider.
        /// </summary>
        public virtual IEnumerator ActivateFirstChild(bool active, float waitFor)
        {
            yield return new WaitForSeconds(waitFor);
            ToggleFirstChildAndCollider(active);
        }

        public virtual void ToggleFirstChildAndCollider(bool active)
        {
            thisCollider.enabled = active;
            // The collider is switched even when the object has no children.
            if (thisTransform.childCount > 0)
            {
                thisTransform.GetChild(0).gameObject.SetActive(active);
            }
        }
    }
}
