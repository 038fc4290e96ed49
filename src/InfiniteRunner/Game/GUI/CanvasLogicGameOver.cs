/*
 * Fills the game-over screen when it is entered. It moves the character overlay to its game-over
 * spot and shows the replay button only when not online. It then writes the totals, this run's
 * coins and ski passes, the score and the multiplier from DataManager.
 */
using UnityEngine;
using UnityEngine.UI;
using InfiniteRunner.Game.GUI.CharOverlay;

namespace InfiniteRunner.Game.GUI
{
	public class CanvasLogicGameOver : CanvasLogic
	{
		[Header("GameOver UI Data")]
		[SerializeField]
		private GameObject  replayButton;
		[SerializeField]
		private Text        gameOverScoreText;
		[SerializeField]
		private Text        gameOverTotalCoinsText;
		[SerializeField]
		private Text        gameOverTotalSkiPassesText;
		[SerializeField]
		private Text        gameOverMultiplierText;
		[SerializeField]
		private Text        gameOverLevelCoinsText;
		[SerializeField]
		private Text        gameOverLevelSkipassesText;


		[SerializeField]
		private Text        debug_gameOverLane;

		public override void OnEnter()
		{
			FillUIValues();
		}
		
		public void FillUIValues()
		{
			CharOverlayGUI.instance.objectLocation = CharOverlayLocation.GameOver;
			CharOverlayGUI.instance.Activate();

			if (GameManager.network.IsOnline)
			{
				replayButton.SetActive(false);
			}
			else
			{
				replayButton.SetActive(true);
			}

			gameOverTotalCoinsText.text = _Cn.BigNumberFormatted(DataManager.instance.GetTotalCoins(Currencies.coins), _Cn.digits_5);
			gameOverTotalSkiPassesText.text = _Cn.BigNumberFormatted(DataManager.instance.GetTotalCoins(Currencies.skipass), _Cn.digits_5);
			// The score is cast to int before formatting, so any fraction is dropped. Coin and ski
			// pass values use 5 digits, while the score uses 10.
			gameOverScoreText.text = _Cn.BigNumberFormatted((int)DataManager.instance.GetScore(), _Cn.digits_10);
			// The size tag is Unity rich text, which draws the "x" smaller than the multiplier
			// number.
			gameOverMultiplierText.text = "<size=8>x</size>" + DataManager.instance.GetScoreMultiplier().ToString();
			gameOverLevelCoinsText.text = _Cn.BigNumberFormatted(DataManager.instance.GetLevelCoins(Currencies.coins, false), _Cn.digits_5);
			gameOverLevelSkipassesText.text = _Cn.BigNumberFormatted(DataManager.instance.GetLevelCoins(Currencies.skipass, true), _Cn.digits_5);
		}
	}
}
