/*
 * Creates one canvas per run screen through State, which names the canvas after its GUIState,
 * stores it in the shared states array at that state's index and attaches the screen's logic
 * component. GameScreens then hangs each screen's children on that component, mostly with Ui.Set
 * by member name and Ui.Click buttons, and calls Ui.Fill only after the explicit wiring is done.
 * The states array is sized in MainScene.Build and handed to the GUIStateMachine only after every
 * builder has run. Revive holds the video, close and countdown wiring that the two revive offers
 * share.
 */
using InfiniteRunner.Game.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The canvases of a run: countdown, in-game HUD, pause, tutorial, revive offers, game over, new highscore.
    static partial class MainScene
    {
        /// <summary>
        /// Example: GUIState.Pause yields a canvas named "Pause" stored in
        /// states[(int)GUIState.Pause]. Building the same state twice would leave only the second
        /// canvas in the array.
        /// </summary>
        static T State<T>(Canvas[] states, GUIState state) where T : CanvasLogic
        {
            Canvas canvas = Ui.Canvas(state.ToString());
            states[(int)state] = canvas;
            return canvas.gameObject.AddComponent<T>();
        }

        static void GameScreens(Canvas[] states)
        {
            CanvasLogicCountdown countdown = State<CanvasLogicCountdown>(states, GUIState.Countdown);
            Slider accuracy = Ui.Slider(countdown.transform, "accuracySlider");
            Ui.Set(countdown, "accuracySlider", accuracy);
            // The gradient goes on a child named Fill under the accuracy slider, not on the
            // countdown canvas itself.
            Ui.Set(countdown, "fillGradient", Ui.Add<UIGradient>(accuracy.transform, "Fill"));
            Ui.Set(countdown, "canvasGroup", countdown.gameObject.AddComponent<CanvasGroup>());
            Ui.Set(countdown, "sliderStatusText", Ui.Text(countdown.transform, "sliderStatusText", "Too Low!"));
            Ui.Click(countdown.transform, ClickType.Pause);
            Ui.Fill(countdown);

            CanvasLogicInGame hud = State<CanvasLogicInGame>(states, GUIState.InGame);
            hud.overlayObj = Ui.Obj("overlay", hud.transform, false);
            hud.overlayObj.AddComponent<CanvasGroup>();
            hud.overlayObj.AddComponent<Image>();
            RectTransform secondary = (RectTransform)Ui.Obj("secondaryCoinsGroup", hud.transform).transform;
            // The group starts at x = -300, so the condition given to Screen.ShowIf is false until
            // something moves it to the right. At x = -299 it holds.
            secondary.anchoredPosition = new Vector2(-300f, 0f);
            Screen.ShowIf(secondary.gameObject, () => secondary.anchoredPosition.x > -300f);
            Ui.Set(hud, "secondaryCoinsGroup", secondary);
            hud.textSecondaryCoins = Ui.Text(secondary, "textSecondaryCoins", "0");
            hud.textScore = Ui.Text(hud.transform, "textScore", "0");
            hud.textScoreMultiplier = Ui.Text(hud.transform, "textScoreMultiplier", "1");
            hud.textCoins = Ui.Text(hud.transform, "textCoins", "0");
            hud.panelMultiplayer = Ui.Obj("panelMultiplayer", hud.transform, false);
            // Each string serves as both the object's name and the member it is wired to, so a
            // rename here must still match the member name on CanvasLogicInGame.
            foreach (string rank in new[] { "multiplayerPlayerMeImage", "multiplayerOpponent1", "multiplayerOpponent2" })
                Ui.Set(hud, rank, Ui.Add<Image>(hud.panelMultiplayer.transform, rank));
            hud.multiplayerPlayerMeText = Ui.Text(hud.panelMultiplayer.transform, "multiplayerPlayerMeText");
            // Each power-up's first child is the bar its timer drains.
            foreach (string powerUp in new[] { "powerUp2xPoints", "powerUp2xCoins", "powerUpMagnet", "powerUpInvincibility" })
            {
                GameObject shown = Ui.Obj(powerUp, hud.transform, false);
                Ui.Bar(shown.transform, "timeLeft");
                Ui.Set(hud, powerUp, shown);
            }
            // Four sprites, one for each of the four power-ups created in the loop above.
            hud.inGamePowerUpSprites = Ui.Sprites("powerUp", 4);
            Ui.Click(hud.transform, ClickType.Pause);
            Ui.Fill(hud);

            CanvasLogicGameOver gameOver = State<CanvasLogicGameOver>(states, GUIState.GameOver);
            // The replay button is wired as a GameObject, taken from the Button that Ui.Click
            // returns.
            Ui.Set(gameOver, "replayButton", Ui.Click(gameOver.transform, ClickType.ReplayFromGameOver).gameObject);
            Ui.Clicks(gameOver.transform, ClickType.BackFromGameOver, ClickType.ShareHighscore);
            Ui.Fill(gameOver);

            CanvasLogicPause pause = State<CanvasLogicPause>(states, GUIState.Pause);
            Button sound = Ui.Button(pause.transform, "OnSoundButtonClick", pause.OnSoundButtonClick);
            Ui.Set(pause, "audioOnObj", Ui.Text(sound.transform, "audioOnObj", "on").gameObject);
            Ui.Set(pause, "audioMixedObj", Ui.Text(sound.transform, "audioMixedObj", "mixed").gameObject);
            Ui.Clicks(pause.transform, ClickType.ResumeButton, ClickType.ResumeCross, ClickType.Restart, ClickType.EndGameFromPause,
                ClickType.MainMenuFromGame, ClickType.PrivacyPolicyButton, ClickType.TermsOfServiceButton);
            Ui.Fill(pause);

            CanvasLogicTutorial tutorial = State<CanvasLogicTutorial>(states, GUIState.Tutorial);
            // The label is created inactive, and only its GameObject is kept.
            tutorial.goodLuckLabel = Ui.Text(tutorial.transform, "goodLuckLabel", "Good luck!", false).gameObject;
            Ui.Fill(tutorial);

            Ui.Fill(State<CanvasLogicMissions>(states, GUIState.Missions));
            // Missions is filled straight from State's result, so its back button is reached
            // through the states array at that state's index.
            Ui.Click(states[(int)GUIState.Missions].transform, ClickType.MainMenuFromMenu);

            CanvasLogicReviveAvailable revive = State<CanvasLogicReviveAvailable>(states, GUIState.Revive);
            // The available offer's second option is the plain Revive click. The unavailable one
            // gets a purchase button instead, and its Revive click is wired separately as the
            // use-bought-passes button. Both offers are filled only after Revive has set their
            // shared members.
            Revive(revive, Ui.Click(revive.transform, ClickType.Revive));
            CanvasLogicReviveUnavailable buy = State<CanvasLogicReviveUnavailable>(states, GUIState.BuySkipasses);
            Revive(buy, Ui.Button(buy.transform, "PurchaseRevive", buy.PurchaseRevive));
            Ui.Set(buy, "useBoughtSkipassesButton", Ui.Click(buy.transform, ClickType.Revive).gameObject);
            Ui.Fill(revive);
            Ui.Fill(buy);

            // The error screen uses the base CanvasLogic with just a message and an EndGame
            // button, and it is not passed to Ui.Fill.
            CanvasLogic error = State<CanvasLogic>(states, GUIState.Error);
            Ui.Text(error.transform, "message", _Cn.text_error_loader);
            Ui.Click(error.transform, ClickType.EndGame);

            CanvasLogicNewHighscore best = State<CanvasLogicNewHighscore>(states, GUIState.NewHighscore);
            // The highscore component's canvas member points back at its own GameObject.
            Ui.Set(best, "newHighScoreCanvas", best.gameObject);
            Ui.Button(best.transform, "OnClickContinue", best.OnClickContinue);
            Ui.Fill(best);
        }

        // A revive offer: its second option (pay ski passes, or buy them), the video, and the countdown bar.
        static void Revive(CanvasLogicReviveParent offer, Button secondOption)
        {
            offer.secondOptionButton = secondOption.gameObject;
            // The video and continue-from-video buttons are kept as GameObjects. Close gets a
            // button but no member.
            offer.watchVideoButton = Ui.Button(offer.transform, "ShowRewardedVideo", offer.ShowRewardedVideo).gameObject;
            offer.continueFromVideoButton = Ui.Button(offer.transform, "ContinueWithGame", offer.ContinueWithGame).gameObject;
            Ui.Button(offer.transform, "Close", offer.Close);
            Ui.Set(offer, "progressBarSlider", Ui.Slider(offer.transform, "progressBarSlider"));
            // Every offer's timeInSeconds is set to 5, whichever second option it has.
            Ui.Set(offer, "timeInSeconds", 5f);
        }
    }
}
