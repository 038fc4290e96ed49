// Stand-in for part of the Unity engine: UnityEngine.EventSystems (UIBehaviour, the base of the UI
// widgets, and EventSystem; nothing reads a selection here, so SetSelectedGameObject keeps none).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_All = new List<EventSystem>();

        protected EventSystem() { s_All.Add(this); }

        // The enabled event system of the live world.
        public static EventSystem current
        {
            get
            {
                s_All.RemoveAll(e => e.m_Destroyed);
                return s_All.Find(e => e.m_Running);
            }
        }

        public void SetSelectedGameObject(GameObject selected) { }
    }
}
