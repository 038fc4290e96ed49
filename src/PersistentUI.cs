/*
 * Provides a static-instance screen layer with two features: an info panel and a full-screen
 * overlay that fades. The panel shows either a message or a loader, and showing one hides the
 * other's content. A loader given a positive timeout starts a coroutine. If the loader is still
 * pending when that coroutine fires, it is replaced with the error message. hideSoon and the
 * hideAfter handle carry that pending state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PersistentUI : MonoBehaviour {
	public static PersistentUI instance;

	[Header("Info Panel")]
	[SerializeField]
	private GameObject infoPanel;
	[SerializeField]
	private Text infoPanelText;

	[SerializeField]
	private GameObject loader;
	[SerializeField]
	private Text loaderText;

	[Header("Overlay")]
	[SerializeField]
	private Image overlay;

	private bool hideSoon;
	private Coroutine hideAfter;

	private void Awake() {
		instance = this;
	}

	public void ShowInfoPanel(string content) {
		infoPanelText.gameObject.SetActive(true);
		infoPanelText.text = content;

		loader.SetActive(false);
		infoPanel.SetActive(true);
		hideSoon = false;
	}
	/// <summary>
	/// A timeout of zero or less, such as the default -1, starts no wait. Any earlier wait is still
	/// stopped, so the loader shown before can no longer expire into the error panel.
	/// </summary>
	public void ShowInfoLoader(string text, float timeToHide=-1) {
		infoPanelText.gameObject.SetActive(false);
		loader.SetActive(true);
		infoPanel.SetActive(true);

		loaderText.text = text;

		if (hideAfter != null)
			StopCoroutine(hideAfter);
		if (0 < timeToHide) {
			hideSoon = true;
			hideAfter = StartCoroutine(HideAfter(timeToHide));
		}
	}
	/// <summary>
	/// Hide and ShowInfoPanel clear hideSoon, and a new loader stops the wait of the one before, so
	/// a loader closed or replaced before the wait ends does not turn into the error panel.
	/// </summary>
	private IEnumerator HideAfter(float timeToHide) {
		yield return new WaitForSeconds(timeToHide);
		if (hideSoon) {
			this.Hide();
			this.ShowInfoPanel(_Cn.text_error_loader);
		}
	}

	public void Hide() {
		// Re-enables the message text so the panel's default content is text rather than the
		// loader.
		infoPanelText.gameObject.SetActive(true);
		loader.SetActive(false);
		infoPanel.SetActive(false);

		hideSoon = false;
	}

	public void ShowOverlay(bool isCurtainShown, float fillTime, bool addDelay) {
		StartCoroutine(Overlay(isCurtainShown, fillTime, addDelay));
	}
	/// <summary>
	/// Changes alpha by 1/time per second, starting from the overlay's current colour; for example,
	/// time 0.5 moves alpha 2 per second, about half a second from 0 to 1. With backSmooth it then
	/// fades back the other way; without it, alpha snaps straight to the opposite end.
	/// </summary>
	private IEnumerator Overlay(bool active, float time, bool backSmooth) {
		Color tempColor = overlay.color;
		
		if (active) {
			while (overlay.color.a < 1) {
				tempColor.a += (1/time) * Time.deltaTime;
				overlay.color = tempColor;
				yield return null;
			}
		} else {
			while (overlay.color.a > 0) {
				tempColor.a -= (1/time) * Time.deltaTime;
				overlay.color = tempColor;

				yield return null;
			}
		}

		if (backSmooth) {
			if (active) {
				while (overlay.color.a > 0) {
					tempColor.a -= (1/time) * Time.deltaTime;
					overlay.color = tempColor;
					yield return null;
				}
			} else {
				while (overlay.color.a < 1) {
					tempColor.a += (1/time) * Time.deltaTime;
					overlay.color = tempColor;
					yield return null;
				}
			}
		} else {
			if (active) {
				tempColor.a = 0;
				overlay.color = tempColor;
			} else {
				tempColor.a = 1;
				overlay.color = tempColor;
			}
		}
	}
}
