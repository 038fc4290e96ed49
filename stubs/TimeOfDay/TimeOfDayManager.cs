// Stands in for the Time of Day System (AC.TimeOfDaySystemFree) manager: the time on a day's
// timeline and the fog colour, kept for the renderer; nothing is drawn here.
using UnityEngine;

namespace AC.TimeOfDaySystemFree
{
    public class TimeOfDayManager : MonoBehaviour
    {
        public float timeline;
        public float k_DayDuration = 24f;

        [SerializeField]
        private Color fogColor = Color.white;

        public Color FogColor { get { return fogColor; } }
    }
}
