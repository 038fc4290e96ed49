/*
 * Shared logic for the two revive panels. On entry it fills the ticket, multiplier and score
 * texts, decides whether to offer the rewarded-video button and starts a countdown bar. When the
 * bar empties, or Close is clicked, GameOver saves the run and opens either the new-highscore
 * state or the game-over state. Watching a video pauses the bar. The result arrives through
 * HandleRewardedVideoReturn, which either swaps in the continue button or restarts the countdown.
 * ContinueWithGame asks GameManager for a free revive.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
    /// <summary>
    /// Revive available and revive unavailable parent classes.
    /// </summary>
    public class CanvasLogicReviveParent : CanvasLogic
    {
        /// <summary>
        /// Holds the revive panel shown last (AdsManager reports the video's result to it).
        /// </summary>
        public static CanvasLogicReviveParent instance;

        //Buttons
        public GameObject watchVideoButton;

        public GameObject secondOptionButton;

        public GameObject continueFromVideoButton;

        //Text
        public Text totalTicketsText;

        public Text scoreMultiplier;

        public Text scoreText;

        //Progress Bar
        [SerializeField]
        private Slider progressBarSlider;

        [SerializeField]
        private float timeInSeconds;

        /// <summary>
        /// Set by ResetAndPlayProgressBar and cleared by PauseProgressBar and OnLeave; null means
        /// no countdown is running.
        /// </summary>
        private Coroutine progressBarRoutine;
        /// <summary>
        /// True from the moment a countdown starts until GameOver; OnLeave stops the countdown only
        /// while it is true.
        /// </summary>
        private bool isReviveClicked;

        private DataManager dataManager;

        private void Awake()
        {
            instance = this;

            dataManager = DataManager.instance;
        }

        public override void OnEnter()
        {
            // Awake alone would leave instance at whichever panel woke last.
            instance = this;
            //Ticket Text
            totalTicketsText.text = _Cn.BigNumberFormatted(DataManager.instance.GetTotalCoins(Currencies.skipass) + DataManager.instance.GetLevelCoins(Currencies.skipass, false), _Cn.digits_6, false);

            //HUD Text
            scoreMultiplier.text = "<size=8>x</size>" + DataManager.instance.GetScoreMultiplier().ToString();
            scoreText.text = _Cn.BigNumberFormatted((int)DataManager.instance.GetScore(), _Cn.digits_5, false);

            //Default Buttons State
            secondOptionButton.SetActive(true);
            continueFromVideoButton.SetActive(false);

            //Handle Rewarded Video Button Visibility.
            if (!AdsManager.instance.IsRewardedVideoLoaded() || dataManager.GetRewardedVideoShownThisRun())
            {
                watchVideoButton.SetActive(false);
            }
            else
            {
                watchVideoButton.SetActive(true);
            }

            //Progress Bar
            progressBarSlider.minValue = 0;

            ResetAndPlayProgressBar();
        }

        IEnumerator ReviveProgressBarFill()
        {
            //Flag control.
            isReviveClicked = true;

            // The value drops by one per second of frame time, starting from timeInSeconds. With
            // timeInSeconds 5 the bar empties in about 5 s and then ends the run.
            while (progressBarSlider.value > 0)
            {
                progressBarSlider.value -= 1 * Time.deltaTime;
                yield return null;
            }

            GameOver();
        }

        void GameOver()
        {
            isReviveClicked = false;

            //Saves Score.
            dataManager.GameOver();

            //If score is higher than previous record
            if (DataManager.instance.GetScore() > 0 && DataManager.instance.GetScore() > StatisticManager.instance.stats_HighScore)
            {
                //GUI. New HighScore
                GUIStateMachine.instance.ChangeGUIState(GUIState.NewHighscore);
            }
            //Else if no new Highscore, show regular panel.
            else
            {
                //GUI. GameOver
                GUIStateMachine.instance.ChangeGUIState(GUIState.GameOver);
            }
        }

        public void ShowRewardedVideo()
        {
            AudioManager.instance.PlaySoundEffect(SoundEffects.GUIButtonAction);

            //Pause Revive ProgressBar
            PauseProgressBar();

            AdsManager.instance.ShowAd(true);
        }

        public void PauseProgressBar()
        {
            if (progressBarRoutine != null)
            {
                StopCoroutine(progressBarRoutine);
                progressBarRoutine = null;
            }
        }

        public void ResetAndPlayProgressBar()
        {
            //Starts Revive Progress Bar.
            progressBarSlider.maxValue = timeInSeconds;
            progressBarSlider.value = progressBarSlider.maxValue;
            progressBarRoutine = StartCoroutine(ReviveProgressBarFill());
        }

        public void HandleRewardedVideoReturn(bool success)
        {
            if (success)
            {
                // Recording the view makes OnEnter hide the video button on later revive prompts
                // in the same run.
                dataManager.SetRewardedVideoShownThisRun(true);

                //Buttons visibility
                watchVideoButton.SetActive(false);
                secondOptionButton.SetActive(false);
                continueFromVideoButton.SetActive(true);
            }
            else
            {
                // An unsuccessful video restarts the countdown from full instead of resuming where
                // ShowRewardedVideo paused it.
                ResetAndPlayProgressBar();
            }
        }

        public void ContinueWithGame()
        {
            AudioManager.instance.PlaySoundEffect(SoundEffects.GUIButtonAction);

            GameManager.instance.ReviveFree(true);
        }

        public void Close()
        {
            AudioManager.instance.PlaySoundEffect(SoundEffects.GUIButtonBack);

            progressBarSlider.value = 0;
            GameOver();
        }

        public override void OnLeave()
        {
            if (isReviveClicked && progressBarRoutine != null)
            {
                StopCoroutine(progressBarRoutine);
                progressBarRoutine = null;
            }
        }
    }
}
