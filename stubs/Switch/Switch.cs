// Stands in for the project's UI switch widget (UnityEngine.UI.Switch, an on/off slider control) and
// the Tween easing type it names. A tap flips isOn; setting isOn to a new value fires onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Switch : Selectable
    {
        public class SwitchEvent : UnityEvent<bool> { }

        [SerializeField]
        private bool m_IsOn;

        public SwitchEvent onValueChanged = new SwitchEvent();

        // How the knob slides to its new side; drawing only.
        public global::Tween.Ease toggleTransition = global::Tween.Ease.Linear;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

public class Tween
{
    public enum Ease { None, Linear }
}
