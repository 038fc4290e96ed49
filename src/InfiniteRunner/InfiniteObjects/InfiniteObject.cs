using UnityEngine;

namespace InfiniteRunner.InfiniteObjects
{
    /// <summary>
    /// Base of every piece the generator places: platforms and scenes, and the coins, power-ups and
    /// obstacles on them. Platforms and scenes are pooled whole and switched off when they leave
    /// the track; a collidable is hidden where it stands and shown again by Activate.
    /// </summary>
    public class InfiniteObject : MonoBehaviour
    {
        protected Transform thisTransform;
        protected GameObject thisGameObject;
        protected Collider thisCollider;
        protected Renderer thisRenderer;

        /// <summary>
        /// The local position the object was built at; collidables go back to it when reused.
        /// </summary>
        protected Vector3 startPositionLocal;
        protected ObjectType objectType;

        private Transform startParent;
        private bool startPositionTaken;
        private bool destroyOnDeactivation;

        /// <summary>
        /// Can run more than once on the same object; the start position is only taken the first
        /// time, before the object is ever moved.
        /// </summary>
        public virtual void Init()
        {
            thisTransform = transform;
            thisGameObject = gameObject;
            thisCollider = GetComponent<Collider>();
            thisRenderer = GetComponent<Renderer>();

            if (!startPositionTaken)
            {
                startPositionLocal = thisTransform.localPosition;
                startPositionTaken = true;
            }
        }

        /// <summary>
        /// Puts the object under its home parent, where it goes back to when it is deactivated.
        /// </summary>
        public virtual void SetParent(Transform parent)
        {
            thisTransform.parent = parent;
            startParent = parent;
        }

        public void SetStartParent(Transform parent)
        {
            startParent = parent;
        }

        public virtual void Orient(Vector3 position, Quaternion rotation)
        {
            thisTransform.position = position;
            thisTransform.rotation = rotation;
        }

        /// <summary>
        /// Places the object on a platform; the platform becomes its parent and the new local
        /// position its start position.
        /// </summary>
        public virtual void Orient(PlatformObject parent, Vector3 position, Quaternion rotation)
        {
            Transform parentTransform = parent.GetTransform();
            thisTransform.parent = parentTransform;
            startParent = parentTransform;
            thisTransform.position = position;
            thisTransform.rotation = rotation;
            startPositionLocal = thisTransform.localPosition;
        }

        /// <summary>
        /// Leaves the first child alone: the generator shows a platform's or scene's content a
        /// moment after activating it.
        /// </summary>
        public virtual void Activate()
        {
            if (this is GameplayObject)
            {
                thisGameObject.SetActive(true);
            }
            else
            {
                if (thisRenderer != null)
                {
                    thisRenderer.enabled = true;
                }
                if (thisCollider != null)
                {
                    thisCollider.enabled = true;
                }
            }
        }

        public virtual void Deactivate()
        {
            if (destroyOnDeactivation)
            {
                Destroy(thisGameObject);
                return;
            }

            if (this is GameplayObject)
            {
                // Switched off before it leaves the chain, so its content is not enabled again on
                // the way back to the pool.
                thisGameObject.SetActive(false);
            }
            else
            {
                // A collected coin hangs on the player; it is hidden and goes back to where it was
                // placed. CoinObject shows it again when its platform is disabled.
                if (thisRenderer != null)
                {
                    thisRenderer.enabled = false;
                }
                if (thisCollider != null)
                {
                    thisCollider.enabled = false;
                }
            }

            if (startParent != null && thisTransform.parent != startParent)
            {
                thisTransform.parent = startParent;
            }
        }

        /// <summary>
        /// Startup pieces and online clones are not pooled: deactivating them destroys them.
        /// </summary>
        public void EnableDestroyOnDeactivation()
        {
            destroyOnDeactivation = true;
        }

        public Transform GetTransform()
        {
            return thisTransform;
        }

        public ObjectType GetObjectType()
        {
            return objectType;
        }

        /// <summary>
        /// The older piece hangs below the newer one, so moving the newest piece moves the whole
        /// chain.
        /// </summary>
        public void SetInfiniteObjectParent(InfiniteObject parent)
        {
            thisTransform.parent = parent.GetTransform();
        }

        public void SetLocalIndex(int localIndex)
        {
        }
    }
}
