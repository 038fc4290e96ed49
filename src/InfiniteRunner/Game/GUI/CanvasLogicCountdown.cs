/*
 * Drives the countdown screen shown before a run. It shows the Ready, Set and Go text, colours an
 * accuracy slider by the band its value falls in, and fades its CanvasGroup in when enabled and
 * out on request. Awake sets a static instance so other code can call the setters. OnLeave
 * restores the text, font size and status label that the setters change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
	public class CanvasLogicCountdown : CanvasLogic
	{
		#region Inspector Serialized

		[SerializeField]
		private UIGradient fillGradient;
		[SerializeField]
		private CanvasGroup canvasGroup;

		[SerializeField]
		private Text        countdownText;
		[SerializeField]
		private Slider      accuracySlider;
		[SerializeField]
		private Text        sliderStatusText;
		[SerializeField]
		private GameObject  sliderGlow;

		public static CanvasLogicCountdown instance;
		#endregion

		#region Colors
		/// <summary>
		/// Each pair gives the two ends of the slider fill gradient for one accuracy band. The
		/// components are divided by 255 because Color takes values from 0 to 1.
		/// </summary>
		private Color green01 = new Color(65f/255f, 255f/255f, 89f/255f, 1);
		private Color green02 = new Color(0, 166f/255f, 102f/255f, 1);

		private Color orange01 = new Color(255f/255f, 180f/255f, 0f/255f, 1);
		private Color orange02 = new Color(255f/255f, 120f/255f, 0f/255f, 1);

		private Color red01 = new Color(255f / 255f, 101f / 255f, 109f / 255f, 1);
		private Color red02 = new Color(215f / 255f, 39f / 255f, 69f / 255f, 1);
		#endregion


		#region Enter/Leave Methods
		public void Awake()
		{
			instance = this;
		}

		void OnEnable()
		{
			StartCoroutine(Fade(true));
			sliderGlow.SetActive(false);
		}

		public override void OnLeave()
		{
			countdownText.text = string.Empty;
			// Undoes the larger size set for Go, so the next countdown starts back at 150.
			countdownText.fontSize = 150;
			sliderStatusText.text = "Too Low!";
		}
		#endregion

		#region Paublic Setter Methods

		public void SetCountdownGraphic(CountdownState state)
		{
			#region Set Text
			// Only Go enlarges the font. Ready becomes "Ready?" and Go becomes "Go!", both built
			// from the enum names.
			switch (state)
			{
				case CountdownState.Off:
					countdownText.text = string.Empty;
					break;
				case CountdownState.Ready:
					countdownText.text = state.ToString() + "?";
					break;
				case CountdownState.Steady:
					countdownText.text = "Set...";
					break;
				case CountdownState.Go:
					countdownText.fontSize = 250;
					countdownText.text = state.ToString() + "!";
					break;
			}
			#endregion

		}
		public void SetAccuracySliderValue(float value, bool change)
		{
			accuracySlider.value = value;
			// With change false only the slider moves, and the label, colours and glow keep their
			// last band. Above 0.9 is too high, below 0.7 is too low, and 0.7 to 0.9 inclusive is
			// perfect. For example, 0.8 lights the glow and 0.95 turns the fill red.
			if (change)
			{
				if (value > 0.9f)
				{
					sliderStatusText.text = "Too High!";
					fillGradient.m_color1 = red01;
					fillGradient.m_color2 = red02;
					sliderGlow.SetActive(false);
				}
				else if (value < 0.7f)
				{
					sliderStatusText.text = "Too Low!";
					fillGradient.m_color1 = orange01;
					fillGradient.m_color2 = orange02;
					sliderGlow.SetActive(false);
				}
				else
				{
					sliderStatusText.text = "Perfect!";
					fillGradient.m_color1 = green01;
					fillGradient.m_color2 = green02;
					sliderGlow.SetActive(true);
				}
			}
		}

		public void FadeOut()
		{
			StartCoroutine(Fade(false));
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Fading in starts from alpha 0 and rises 0.5 per second, so it takes about two seconds.
		/// Fading out waits half a second, then drops 1 per second. Each branch ends by setting
		/// alpha to exactly 1 or 0 to remove the last frame's overshoot.
		/// </summary>
		private IEnumerator Fade(bool fadeIn)
		{
			canvasGroup.interactable = fadeIn;

			if (fadeIn)
			{
				canvasGroup.alpha = 0f;
				while (canvasGroup.alpha < 1f)
				{
					canvasGroup.alpha += (0.5f * Time.deltaTime);
					yield return null;
				}
				canvasGroup.alpha = 1f;
			}
			else
			{
				yield return new WaitForSeconds(0.5f);
				while (canvasGroup.alpha > 0f)
				{
					canvasGroup.alpha -= (1f * Time.deltaTime);
					yield return null;
				}
				canvasGroup.alpha = 0f;
			}
		}
		#endregion
	}
}
