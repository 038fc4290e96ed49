/*
 * Keeps the public isSwitchOn flag in step with a Switch component whose isOn always holds the
 * opposite value. It repaints the UIGradient with the on or off color pair whenever the state is
 * set, both on enable and on each value change.
 */
using UnityEngine;
using InfiniteRunner.Game.GUI;

#pragma warning disable CS0618
#pragma warning disable RCS1046

/// <summary>
/// Custom switch using UIGradients and a Tween
/// </summary>
[RequireComponent(typeof(UIGradient))]
[RequireComponent(typeof(UnityEngine.UI.Switch))]
public class CustomSwitch : MonoBehaviour {
	[SerializeField]
	private UIGradient gradient;
	[SerializeField]
	private UnityEngine.UI.Switch customSwitch;

	[Header("Switch Colors")]
	[SerializeField]
	private Color onColor1;
	[SerializeField]
	private Color onColor2;
	[SerializeField]
	private Color offColor1;
	[SerializeField]
	private Color offColor2;

	[HideInInspector]
	public bool isSwitchOn;

	//-- Initialize toggle state --//
	private void OnEnable() {
		//Note this is inverted as the register below already triggers the next statement
		customSwitch.isOn = !isSwitchOn;
		ToggleSwitchGradientColors(isSwitchOn);
	}

	/// <summary>
	/// A Switch reporting off means the logical state becomes on. SetSwitch(true) then writes isOn
	/// back as false, and the on colors are applied.
	/// </summary>
	public void OnSwitchValueChanged() {
		//If switch off
		if (!customSwitch.isOn) {
			SetSwitch(true);
			ToggleSwitchGradientColors(true);
		}
		else {
			SetSwitch(false);
			ToggleSwitchGradientColors(false);
		}
    }

	public void SetSwitch(bool on) {
		isSwitchOn = on;
        customSwitch.isOn = !isSwitchOn;
    }

	/// <summary>
	/// Linear easing animates the toggle, while None turns the easing off.
	/// </summary>
	public void EnableTransition(bool enable) {
		if (enable) {
			customSwitch.toggleTransition = Tween.Ease.Linear;
        }
		else {
			customSwitch.toggleTransition = Tween.Ease.None;
		}
	}

	/// <summary>
	/// Only the two gradient endpoint colors are replaced.
	/// </summary>
	private void ToggleSwitchGradientColors(bool on) {
		if (on) {
            gradient.m_color1 = onColor1;
            gradient.m_color2 = onColor2;
        } else {
            gradient.m_color1 = offColor1;
            gradient.m_color2 = offColor2;
        }
    }
}
