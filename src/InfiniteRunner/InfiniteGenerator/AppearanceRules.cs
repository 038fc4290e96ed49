using UnityEngine;
using InfiniteRunner.InfiniteObjects;

namespace InfiniteRunner.InfiniteGenerator
{
    /// <summary>
    /// Decides whether the object on the same GameObject may be placed next: never while it is
    /// already on the track (offline the manager hands out the registered object itself), only in
    /// the sections it lists and only within its distance window.
    /// </summary>
    public class AppearanceRules : MonoBehaviour
    {
        /// <summary>
        /// Total distance of the object's kind from which on it may appear.
        /// </summary>
        public float minDistance = 0f;
        /// <summary>
        /// Total distance up to which it may appear; -1 means no end.
        /// </summary>
        public float maxDistance = -1f;

        protected GameplayObject thisObject;

        public virtual void Init()
        {
            thisObject = GetComponent<GameplayObject>();
        }

        /// <summary>
        /// Each rule is told the object index of every object, its own included.
        /// </summary>
        public virtual void AssignIndexToObject(InfiniteObject infiniteObject, int objectIndex)
        {
        }

        public virtual bool CanSpawnObject(float distance, ObjectSpawnData spawnData)
        {
            if (InfiniteObjectHistory.instance.IsSpawned(thisObject))
            {
                return false;
            }

            if (!thisObject.CanSpawnInSection(spawnData.section))
            {
                return false;
            }

            if (distance < minDistance || (maxDistance >= 0f && distance > maxDistance))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Multiplies the object's appearance probability; float.MaxValue makes the manager pick
        /// it at once.
        /// </summary>
        public virtual float ProbabilityAdjustment(float distance)
        {
            return 1f;
        }
    }
}
