/*
 * A generated scene piece that marks itself with the Scene object type during Init.
 */
using InfiniteRunner.InfiniteGenerator;
using UnityEngine;

namespace InfiniteRunner.InfiniteObjects
{
    [RequireComponent(typeof(AppearanceProbability))]
    [RequireComponent(typeof(SceneAppearanceRules))]
    public class SceneObject : GameplayObject
    {
        public override void Init()
        {
            base.Init();
            objectType = ObjectType.Scene;
        }
    }
}
