/*
 * A generated platform piece that tags itself as a Platform and keeps the scene objects linked to
 * it. LinkedSceneObjectRequired becomes true once any scene is added; GetLinkedScenes returns the
 * list itself, so callers see and can change the stored entries, and duplicates are kept.
 */
using System.Collections.Generic;
using InfiniteRunner.InfiniteGenerator;
using UnityEngine;

namespace InfiniteRunner.InfiniteObjects
{
    [RequireComponent(typeof(AppearanceProbability))]
    [RequireComponent(typeof(PlatformAppearanceRules))]
    public class PlatformObject : GameplayObject
    {
		public Vector3[] respawnPoints;
			
        [HideInInspector] public bool sectionStart;
        [HideInInspector] public bool sectionEnd;
	    
        private List<SceneObject> connectedScenes = new List<SceneObject>();

        public override void Init()
        {
            base.Init();
            objectType = ObjectType.Platform;
        }

        public void AddLinkedScene(SceneObject scene)
        {
            connectedScenes.Add(scene);
        }

        public List<SceneObject> GetLinkedScenes()
        {
            return connectedScenes;
        }

        public bool LinkedSceneObjectRequired()
        {
            return connectedScenes.Count > 0;
        }
    }
}
