using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using InfiniteRunner.Player;

namespace InfiniteRunner.Game.GUI
{
	public class CanvasLogicInGame : CanvasLogic
	{
		[Header("Overlay:")]
		public GameObject overlayObj;
		private CanvasGroup overlayGroup;
		[Header("Score & Data:")]
		public Text textScore;
		public Text textScoreMultiplier;
		public Text textCoins;
		public Text textSecondaryCoins;
		[SerializeField]
		private RectTransform secondaryCoinsGroup;
		[Header("Multiplayer:")]
		public GameObject panelMultiplayer;
		public Image multiplayerPlayerMeImage, multiplayerOpponent1, multiplayerOpponent2;
		public Text multiplayerPlayerMeText;
		[Header("Power Up:")]
		public GameObject powerUp2xPoints;
		public GameObject powerUp2xCoins, powerUpMagnet, powerUpInvincibility;
		public Sprite[] inGamePowerUpSprites;
		public Material inGameActivePowerUpCutoffMaterial;

		private Coroutine overlayCoroutine;
		private Coroutine previousSecondaryCoinsRoutine;

		private const float slidingTime = 0.5f;
		private const float secondaryCoinsStartPosition = -300f;
		private const float secondaryCoinsEndPosition = -40f;

		public static CanvasLogicInGame instance;

		private void Awake()
		{
			instance = this;
		}

		void Start()
		{
			overlayGroup = overlayObj.GetComponent<CanvasGroup>();
		}

		public override void OnEnter()
		{
			EventSystem.current.SetSelectedGameObject(null);
		}
		public override void OnLeave()
		{
			// Running routines are stopped and their end state applied at once, so the coins group
			// slides back and the overlay is hidden on leaving.
			if (previousSecondaryCoinsRoutine != null)
			{
				StopCoroutine(previousSecondaryCoinsRoutine);
				StopSecondaryCoinsGroupRoutine();
			}

			if (overlayCoroutine != null)
			{
				StopCoroutine(overlayCoroutine);
				DeactivateOverlay();
			}
		}

		/// <summary>
		/// Sets the score text on the ingame UI
		/// </summary>
		/// <param name="score"> Score Int </param>
		public void SetScore(int score)
		{
			textScore.text = _Cn.BigNumberFormatted(score, _Cn.digits_5);
		}

		/// <summary>
		/// Sets the Score Multiplier Text on the ingame UI
		/// </summary>
		/// <param name="multiplier"> Multiplier Int </param>
		public void SetScoreMultiplier(int multiplier)
		{
			textScoreMultiplier.text = multiplier.ToString();
			// Two-digit multipliers need more room, so the score text is pushed to at least x 19;
			// it is not moved back for smaller values.
			if (multiplier >= 10)
			{
				if (textScore.rectTransform.anchoredPosition.x < 19)
				{
					Vector2 position = textScore.rectTransform.anchoredPosition;
					position.x = 19;
					textScore.rectTransform.anchoredPosition = position;
				}
			}
		}
		public void SetScoreMultiplierPowerup(Color c, float h)
		{
			textScoreMultiplier.color = c;
			Vector2 sizeDelta = textScoreMultiplier.rectTransform.sizeDelta;
			sizeDelta.y = h;
			textScoreMultiplier.rectTransform.sizeDelta = sizeDelta;
		}

		/// <summary>
		/// Sets the int of collected coins text on the ingame UI
		/// </summary>
		/// <param name="coins"> Coins Int </param>
		public void SetCoinCount(int coins, bool primaryCoins)
		{
			if (primaryCoins)
			{
				textCoins.text = _Cn.BigNumberFormatted(coins, _Cn.digits_5);
			}
			else
			{
				textSecondaryCoins.text = _Cn.BigNumberFormatted(coins, _Cn.digits_5);
			}
		}

		/// <summary>
		/// Activates the Overlay for the player to indicate the player something important is going on
		/// like Coincollecting, Magnet Powerup is activate, Invincibility Powerup is active, etc.
		/// </summary>
		/// <param name="strength"> Alpha value of the Overlay </param>
		/// <param name="activateImmediately"> Whether it should activate immediately and then fade out or fade in and fade out </param>
		public void ActivateOverlay(float strength = 1, bool activateImmediately = false)
		{
			// A new request restarts the fade instead of stacking a second routine.
			if (overlayCoroutine == null)
			{
				overlayObj.SetActive(true);
			}
			else
			{
				StopCoroutine(overlayCoroutine);
			}

			overlayCoroutine = StartCoroutine(ActivateOverlayRoutine(strength, activateImmediately));
		}

		/// <summary>
		/// This Coroutine is used to fade in or out the Overlay that lights up the whole screen for a little bit
		/// </summary>
		/// <param name="strength"> Alpha value of the Overlay </param>
		/// <param name="activateImmediately"> Whether it should activate immediately and then fade out or fade in and fade out </param>
		/// <returns></returns>
		private IEnumerator ActivateOverlayRoutine(float strength, bool activateImmediately)
		{
			overlayGroup.alpha = activateImmediately ? strength : 0;

			while (overlayGroup.alpha < strength)
			{
				// Fades in ten times faster than it fades out, for example 1 alpha in 0.1 s up and
				// about 1.3 s down.
				overlayGroup.alpha += Time.deltaTime * 10f;
				yield return null;
			}

			while (overlayGroup.alpha > 0)
			{
				overlayGroup.alpha -= Time.deltaTime * 0.75f;
				yield return null;
			}

			// Clears overlayCoroutine so the next request activates the object again.
			DeactivateOverlay();
		}

		private void DeactivateOverlay()
		{
			overlayGroup.alpha = 0;
			overlayObj.SetActive(false);
			overlayCoroutine = null;
		}

		/// <summary>
		/// Slides the group in once and keeps it there; each new call restarts the five-second hide
		/// timer.
		/// </summary>
		public void ToggleSecondaryCoinsGroup()
		{
			if (previousSecondaryCoinsRoutine == null)
			{
				LeanTween.moveX(secondaryCoinsGroup, secondaryCoinsEndPosition, slidingTime);
			}
			else
			{
				StopCoroutine(previousSecondaryCoinsRoutine);
			}

			previousSecondaryCoinsRoutine = StartCoroutine(ToggleSecondaryCoinsRoutine());
		}

		private IEnumerator ToggleSecondaryCoinsRoutine()
		{
			yield return new WaitForSeconds(5f);
			StopSecondaryCoinsGroupRoutine();
		}

		private void StopSecondaryCoinsGroupRoutine()
		{
			LeanTween.moveX(secondaryCoinsGroup, secondaryCoinsStartPosition, slidingTime);
			previousSecondaryCoinsRoutine = null;
		}
		public void ShowMultiplayerElements()
		{
			panelMultiplayer.SetActive(true);
		}

		public void UpdateMultiplayerRanking(float totalTrackLength, Dictionary<int, PlayerController>.ValueCollection players, int myRanking)
		{
			bool firstOpponent = true;
			foreach (PlayerController player in players)
			{
				// Progress is used as the icon pivot, 0 at the start of the track and 1 at the
				// end.
				float progress = (PlayerController.instance.TotalMoveDistance + player.transform.position.z) / totalTrackLength;
				Image im = null;
				if (player == PlayerController.instance)
					im = multiplayerPlayerMeImage;
				else
				{
					// The first non-local player takes the first opponent slot and every later one
					// shares the second.
					if (firstOpponent)
					{
						firstOpponent = false;
						im = multiplayerOpponent1;
					}
					else
						im = multiplayerOpponent2;
				}
				Vector2 pivot = im.rectTransform.pivot;
				pivot.y = progress;
				im.rectTransform.pivot = pivot;
			}
			multiplayerPlayerMeText.text = myRanking.ToString();
		}

		/// <summary>
		/// Returns the powerup Fill object that shows how long the powerup is active to the player
		/// </summary>
		/// <param name="powerUpType">Received from the PowerUp script, assigned in the inspector of the powerup</param>
		/// <returns></returns>
		public GameObject GetPowerUpUI(PowerUpTypes powerUpType)
		{
			GameObject powerUpToReturn = null;

			// Any other power-up type returns null.
			switch (powerUpType)
			{
				case PowerUpTypes.CoinMagnet: powerUpToReturn = powerUpMagnet;
					break;
				case PowerUpTypes.DoubleCoin: powerUpToReturn = powerUp2xCoins;
					break;
				case PowerUpTypes.Invincibility: powerUpToReturn = powerUpInvincibility;
					break;
				case PowerUpTypes.ScoreMultiplier: powerUpToReturn = powerUp2xPoints;
					break;
			}

			return powerUpToReturn;
		}
	}
}
