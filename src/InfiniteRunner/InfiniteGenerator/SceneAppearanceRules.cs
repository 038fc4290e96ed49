using System.Collections.Generic;
using UnityEngine;
using InfiniteRunner.InfiniteObjects;

namespace InfiniteRunner.InfiniteGenerator
{
    /// <summary>
    /// A scene is placed with the platform spawned just before it. A scene made for certain
    /// platforms (linked by their object index) goes with those platforms only, and such a
    /// platform takes one of its linked scenes, which then comes first.
    /// </summary>
    public class SceneAppearanceRules : AppearanceRules
    {
        /// <summary>
        /// Object indexes of the platforms this scene is made for (platforms count from 0).
        /// </summary>
        public List<int> linkedPlatforms = new List<int>();

        /// <summary>
        /// Links this scene to each listed platform as the rule learns their indexes.
        /// </summary>
        public override void AssignIndexToObject(InfiniteObject infiniteObject, int objectIndex)
        {
            base.AssignIndexToObject(infiniteObject, objectIndex);

            PlatformObject platform = infiniteObject as PlatformObject;
            if (platform != null && linkedPlatforms.Contains(objectIndex))
            {
                SceneObject scene = (SceneObject)thisObject;
                // The indexes are handed out again on every start, so each link is made once.
                if (!platform.GetLinkedScenes().Contains(scene))
                {
                    platform.AddLinkedScene(scene);
                }
            }
        }

        public override bool CanSpawnObject(float distance, ObjectSpawnData spawnData)
        {
            if (!base.CanSpawnObject(distance, spawnData))
            {
                return false;
            }

            PlatformObject platform = InfiniteObjectHistory.instance.GetTopInfiniteObject(false) as PlatformObject;
            if (platform != null && platform.LinkedSceneObjectRequired())
            {
                return IsLinkedTo(platform);
            }

            return linkedPlatforms.Count == 0;
        }

        public override float ProbabilityAdjustment(float distance)
        {
            PlatformObject platform = InfiniteObjectHistory.instance.GetTopInfiniteObject(false) as PlatformObject;
            if (platform != null && IsLinkedTo(platform))
            {
                return float.MaxValue;
            }

            return base.ProbabilityAdjustment(distance);
        }

        private bool IsLinkedTo(PlatformObject platform)
        {
            return platform.GetLinkedScenes().Contains((SceneObject)thisObject);
        }
    }
}
