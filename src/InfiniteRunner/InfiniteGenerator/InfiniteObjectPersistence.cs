using UnityEngine;
using InfiniteRunner.InfiniteObjects;

namespace InfiniteRunner.InfiniteGenerator
{
    /// <summary>
    /// Sits on the root of the startup and tutorial prefabs and names the newest scene and the
    /// newest platform of the prefab; the older pieces of each kind hang below those. The
    /// generator destroys this object right after taking the pieces out, so it is only read
    /// through its fields, never compared with null.
    /// </summary>
    public class InfiniteObjectPersistence : MonoBehaviour
    {
        public SceneObject topScene;
        public PlatformObject topPlatform;

        /// <summary>
        /// The section the startup track belongs to; the first generated platforms continue it.
        /// </summary>
        public int previousSection;
    }
}
