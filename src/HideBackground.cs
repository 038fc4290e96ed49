/*
 * Toggles a background canvas. Each direct child is switched on or off together, except those
 * listed in exceptions. An optional curtain image fades toward a set alpha and blocks clicks while
 * the background is hidden. ToggleBackground flips the shared backgroundShown flag and replaces
 * any running fade with a new Darken or Ligthen coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HideBackground : MonoBehaviour
{

    public Canvas bckgToHide;
    public GameObject[] exceptions;
    public Image curtain;
    public float unfadedCurtainAlpha;
    public float fadingTime;

    private bool backgroundShown = true;
    private Coroutine fade;

// Use this for initialization
void Start ()
    {
        curtain.raycastTarget = false;
	}

    public void ToggleBackground()
    {
        backgroundShown = !backgroundShown;

        foreach (Transform child in bckgToHide.transform)
        {
            // Children found in exceptions keep whatever active state they already had.
            if (!System.Array.Exists(exceptions, obj => obj == child.gameObject))
                child.gameObject.SetActive(backgroundShown);
        }

        if (curtain != null)
        {
            // Stopping the old fade keeps two coroutines from pushing the alpha in opposite
            // directions at once.
            if (fade != null)
                StopCoroutine(fade);
            if (backgroundShown == false)
            {
                fade = StartCoroutine(Darken());
                // While darkened, the curtain receives raycasts, so clicks stop at it instead of
                // reaching the UI beneath.
                curtain.raycastTarget = true;
            }
            else
            {
                fade = StartCoroutine(Ligthen());
                curtain.raycastTarget = false;
            }
        }
    }

    private IEnumerator Darken()
    {
        // Alpha rises by deltaTime / fadingTime each frame. With fadingTime 0.5, a 50 ms frame
        // adds 0.1, and the last step can go past unfadedCurtainAlpha.
        while (curtain.color.a < unfadedCurtainAlpha)
        {
            SetAlpha(curtain, curtain.color.a + (Time.deltaTime) / fadingTime);
            yield return null;
        }
    }

    private IEnumerator Ligthen()
    {
        while (curtain.color.a > 0)
        {
            SetAlpha(curtain, curtain.color.a - Time.deltaTime / fadingTime);
            yield return null;
        }
    }

    private void SetAlpha(Image image, float alphaValue)
    {
        Color c = image.color;
        c.a = alphaValue;
        image.color = c;
    }
}
