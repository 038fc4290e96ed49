/*
 * Runs the new-highscore screen. On entry it puts the selected character on the 3D overlay in its
 * cheering pose, shows the score multiplier, plays a cheer and starts AnimateHighscore, which
 * counts the score up from 0 with two timed sounds. OnClickContinue removes the overlay, hands
 * over to the GameOver state and hides this canvas.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
    public class CanvasLogicNewHighscore : CanvasLogic
    {
        [Header("New Highscore Notifier")]
        [SerializeField]
        private GameObject newHighScoreCanvas;

        [SerializeField]
        private Text newHighScoreText;

        [SerializeField]
        private Text newHighScoreMutiplierText;

        private bool isNewHighScore;

        public override void OnEnter()
        {
            // objectLocation must be set before Activate, because Activate picks the model
            // positions and the cheer animation by switching on it.
            InfiniteRunner.Game.GUI.CharOverlay.CharOverlayGUI.instance.objectLocation = CharOverlay.CharOverlayLocation.NewHighscore;
            InfiniteRunner.Game.GUI.CharOverlay.CharOverlayGUI.instance.Activate();

            newHighScoreMutiplierText.text = "<size=8>x</size>" + DataManager.instance.GetScoreMultiplier().ToString();

            //Sounds
            AudioManager.instance.PlaySoundEffect(SoundEffects.HighscoreCheering);

            //Update visual changes
            StartCoroutine(AnimateHighscore());
        }

        IEnumerator AnimateHighscore()
        {
            var audioManager = AudioManager.instance;
            var characters = Characters.instance;

            //Start the count.
            StartCoroutine(TextCountSmooth.CountTo(newHighScoreText, 0, (int)DataManager.instance.GetScore(), 3f));

            // The count runs in its own coroutine for 3 s, so the two 1.5 s waits play the
            // character's sound midway and the final effect as the count finishes.
            yield return new WaitForSeconds(1.5f);

            audioManager.PlaySoundEffect(characters[characters.SelectedCharacter].SoundEffect);

            yield return new WaitForSeconds(1.5f);

            audioManager.PlaySoundEffect(SoundEffects.HighscoreEffect);
        }

        public void OnClickContinue()
        {
            AudioManager.instance.PlaySoundEffect(SoundEffects.GUIButtonAction);

            InfiniteRunner.Game.GUI.CharOverlay.CharOverlayGUI.instance.Deactivate();
            GUIStateMachine.instance.ChangeGUIState(GUIState.GameOver);

            newHighScoreCanvas.SetActive(false);
        }
    }
}
