/*
 * Keeps one shop section visible. Start selects the first button, whose setter calls Select.
 * Select shows the panel and 3D object at that button's index and deselects the rest.
 */
using UnityEngine;
using UnityEngine.UI;

using InfiniteRunner.Game;

public class ShopSelector : MonoBehaviour 
{
	public ShopButton[] Buttons;
	public GameObject[] Panels;
	public GameObject[] Objects3d;
    /// <summary>
    /// Lets the first Select, the one started from Start, pass without a click sound.
    /// </summary>
    private bool init = true;

	public enum ShopSection
	{
		AVATAR = 0,
		BOARDS = 1,
		ITEMS,
		MAXVALUE
	}

	private void Start()
	{
		if (Buttons.Length == 0)
		{
			Debug.LogError("Add references to buttons to ShopSelector");
			return;
		}
		Buttons[0].Selected = true;
	}

	public void Select(ShopButton btn)
	{
		int i = System.Array.IndexOf(Buttons, btn);

        if (init)
            init = false;
        else
            AudioManager.instance.PlaySoundEffect(SoundEffects.GUIButtonAction);
        
        // MAXVALUE is 3, so Buttons and Panels need at least three entries, while Objects3d may be
        // shorter. A button missing from Buttons gives i = -1, which hides every panel.
        for (int j = 0; j < (int)ShopSection.MAXVALUE; j++)
		{
			if (j == i)
			{
				Panels[j].SetActive(true);
				if (Objects3d.Length > j)
					Objects3d[j].SetActive(true);
			}
			else
			{
				Buttons[j].Selected = false;
				Panels[j].SetActive(false);
				if (Objects3d.Length > j)
					Objects3d[j].SetActive(false);
			}
		}
	}
}
