/*
 * Decides whether a platform may be spawned by adding platform-specific checks to the base
 * appearance rules. A platform is refused while any of its linked scene objects is active. A spawn
 * slot marked as a section start or section end accepts only platforms with the matching flag that
 * list the slot's section. An ordinary slot refuses platforms flagged as either. Init must run
 * before CanSpawnObject, because the check reads the cached PlatformObject.
 */
using UnityEngine;
using InfiniteRunner.InfiniteGenerator;
using InfiniteRunner.InfiniteObjects;

namespace InfiniteRunner.InfiniteGenerator
{
    public class PlatformAppearanceRules : AppearanceRules
    {
        private PlatformObject platformObject;

        public override void Init()
        {
            base.Init();
            platformObject = GetComponent<PlatformObject>();
        }

        public override bool CanSpawnObject(float distance, ObjectSpawnData spawnData)
        {
            if (!base.CanSpawnObject(distance, spawnData))
            {
                return false;
            }

            // One active linked scene object is enough to refuse the spawn.
            if (platformObject.LinkedSceneObjectRequired())
            {
                foreach (SceneObject item in platformObject.GetLinkedScenes())
                {
                    if (item.gameObject.activeSelf)
                    {
                        return false;
                    }
                }
            }
            
            // Section start is checked before section end, so a slot flagged as both is judged
            // only by the start rule.
            if (spawnData.sectionStart)
            {
                if (platformObject.sectionStart)
                {
                    for (int i = 0; i < platformObject.sections.Count; i++)
                    {
                        if (platformObject.sections[i] == spawnData.section)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            if (spawnData.sectionEnd)
            {
                if (platformObject.sectionEnd)
                {
                    for (int i = 0; i < platformObject.sections.Count; i++)
                    {
                        if (platformObject.sections[i] == spawnData.section)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            // Boundary platforms are kept out of ordinary slots, so they appear only where a
            // section actually starts or ends.
            if (platformObject.sectionStart || platformObject.sectionEnd)
            {
                return false;
            }

            return true;
        }
    }
}
