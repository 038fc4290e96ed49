/*
 * Toggles a menu panel by firing the Animator's Open or Close trigger on each click.
 */
using UnityEngine;

public class PanelAnimator : MonoBehaviour 
{
	public static PanelAnimator instance;

	public Animator panelAnimator;
	private bool isMenuOpen;

    void Awake()
    {
        instance = this;
    }

	public void Clicked()
	{
		if (isMenuOpen) {
			panelAnimator.SetTrigger ("Close");
		} else {
			panelAnimator.SetTrigger ("Open");
		}

		// Flipped after the trigger, so IsMenuOpen reports the last requested state, not the
		// animation's progress.
		isMenuOpen = !isMenuOpen;
	}

	public bool IsMenuOpen{ 
		get { return isMenuOpen; }
	}
}
