/*
 * Turns a click on a UI element into one game action, chosen by the serialized clickType. OnClick
 * drops clicks made outside play mode and clicks that come too soon after the previous one, then
 * starts ClickRoutine as a coroutine on this component. Most branches play a forward or back sound
 * and then call shared singletons such as GameManager, GUIStateMachine, PersistentUI, DataManager
 * and CanvasLogicMainMenu, so those instances must exist when a click arrives. Branches that show
 * the overlay wait 0.4 seconds before switching screens. The others run to completion in the same
 * frame as the click.
 */
using InfiniteRunner.Game.GUI;
using UnityEngine;
using System.Collections;
using InfiniteRunner.Game.GUI.Lobby;
using UnityEngine.SocialPlatforms;
using InfiniteRunner.Game.GUI.Podium;
using InfiniteRunner.Game.GUI.CharOverlay;

namespace InfiniteRunner.Game.GUI
{

    public class GUIClickEventReceiver : MonoBehaviour
    {
        /// <summary>
        /// Selects the single branch of ClickRoutine this receiver runs.
        /// </summary>
        public ClickType clickType;
        /// <summary>
        /// Cached once in Start from AudioManager.instance and used by nearly every branch.
        /// </summary>
        private AudioManager audioManager;

        /// <summary>
        /// Minimum gap in seconds between accepted clicks.
        /// </summary>
        float clickDelay = 0.2f;
        /// <summary>
        /// Starts one delay before zero, so lastClickTime + clickDelay is 0 and the first click at
        /// any Time.time above 0 passes.
        /// </summary>
        float lastClickTime = -0.2f;

        void Start()
        {
            audioManager = AudioManager.instance;
        }

        /// <summary>
        /// Every call moves lastClickTime to now, whether the click is accepted or not, so taps
        /// less than 0.2 s apart keep being refused. Example: a click at 1.00 is accepted. One at
        /// 1.15 fails because 1.20 is not below 1.15, and it moves the mark, so the next click is
        /// accepted only after 1.35.
        /// </summary>
        public bool CanClick()
        {
            if (lastClickTime + clickDelay < Time.time)
            {
                lastClickTime = Time.time;
                return true;
            }
            else
            {
                lastClickTime = Time.time;
                return false;
            }
        }

        /// <summary>
        /// Clicks made outside play mode are ignored. In play mode, CanClick throttles them before
        /// the routine starts.
        /// </summary>
        public void OnClick()
        {
            if (!Application.isPlaying)
                return;
            if (Application.isPlaying && !CanClick())
                return;

            // StartCoroutine runs ClickRoutine at once up to its first yield, so branches without
            // a wait finish inside this call. The coroutine belongs to this component and stops if
            // its GameObject is deactivated or destroyed during a wait.
            StartCoroutine(ClickRoutine());
        }

        IEnumerator ClickRoutine()
        {
            switch (clickType)
            {
                case ClickType.ShowMenu:
                    // The sound is picked from IsMenuOpen as read before Clicked() runs: the
                    // action sound when the menu is closed, the back sound when it is open.
                    PanelAnimator pa = PanelAnimator.instance;
                    if (!pa.IsMenuOpen)
                        audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    else
                        audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);

                    PanelAnimator.instance.Clicked();
                    break;

                case ClickType.StartGame:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    GameManager.instance.StartGame(GameStartFrom.Menu);
                    break;

                case ClickType.Multiplayer:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // The sound plays regardless of the check. The four calls below run only when
                    // _Cn.IsConnectedToInternet(true) returns true, in this order: GameManager,
                    // ConnectionManager, GUI state, then lobby UI.
                    if (_Cn.IsConnectedToInternet(true))
                    {
                        GameManager.instance.ActivateMultiplayer();
                        ConnectionManager.instance.MultiplayerButtonClicked();
                        GUIStateMachine.instance.ChangeGUIState(GUIState.MultiplayerLobby);
                        LobbyManagerUI.instance.Activate();
                    }
                    break;

                case ClickType.Shop:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // The wait below equals the fillTime passed here, so the state change and
                    // ShopMain.Activate happen 0.4 seconds after the overlay is requested.
                    PersistentUI.instance.ShowOverlay(isCurtainShown: true, fillTime: 0.4f, addDelay: true);
                    yield return new WaitForSeconds(0.4f);
                    GUIStateMachine.instance.ChangeGUIState(GUIState.Shop);
                    ShopMain.instance.Activate();
                    break;

                case ClickType.Stats:
                    break;

                case ClickType.EndGame:
                    // Example: score 150 against a high score of 120 opens NewHighscore. A score
                    // of 120 or a score of 0 opens GameOver. This branch plays no sound.
                    if (DataManager.instance.GetScore() > 0)
                    {
                        if (DataManager.instance.GetScore() > StatisticManager.instance.stats_HighScore)
                        {
                            GUIStateMachine.instance.ChangeGUIState(GUIState.NewHighscore);
                        }
                        else
                        {
                            GUIStateMachine.instance.ChangeGUIState(GUIState.GameOver);
                        }
                    }
                    else
                    {
                        GUIStateMachine.instance.ChangeGUIState(GUIState.GameOver);
                    }
                    break;

                case ClickType.Restart:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // Unlike ReplayFromGameOver, this branch leaves the GUI state unchanged and
                    // only asks GameManager to restart.
                    GameManager.instance.RestartGame(outGameRestart: true);
                    break;

                case ClickType.MainMenuFromGame:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    PersistentUI.instance.ShowOverlay(isCurtainShown: true, fillTime: 0.4f, addDelay: true);
                    yield return new WaitForSeconds(0.4f);
                    // This branch passes isGame true after the overlay wait. MainMenuFromMenu
                    // passes false and switches at once.
                    GameManager.instance.BackToMainMenu(isGame: true);
                    GUIStateMachine.instance.ChangeGUIState(GUIState.MainMenu);
                    break;

                case ClickType.MainMenuFromMenu:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    GameManager.instance.BackToMainMenu(isGame: false);
                    GUIStateMachine.instance.ChangeGUIState(GUIState.MainMenu);
                    break;

                case ClickType.Pause:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // PauseGame returns an enumerator. Starting it here makes this receiver own
                    // the coroutine, so it ends early if this GameObject is deactivated or
                    // destroyed.
                    StartCoroutine(GameManager.instance.PauseGame(pause: true, tutType: TutorialType.None));
                    break;

                case ClickType.ResumeCross:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    // ResumeCross and ResumeButton make the same call and differ only in the sound
                    // played.
                    StartCoroutine(GameManager.instance.PauseGame(pause: false, tutType: TutorialType.None));
                    break;

                case ClickType.ResumeButton:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    StartCoroutine(GameManager.instance.PauseGame(pause: false, tutType: TutorialType.None));
                    break;

                case ClickType.Missions:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    GUIStateMachine.instance.ChangeGUIState(GUIState.Missions);
                    break;

                case ClickType.BackFromStore:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    PersistentUI.instance.ShowOverlay(isCurtainShown: true, fillTime: 0.4f, addDelay: true);
                    // The state switch comes before ShopMain.Deactivate, mirroring the Shop
                    // branch, which activates after switching.
                    yield return new WaitForSeconds(0.4f);
                    GUIStateMachine.instance.ChangeGUIState(GUIState.MainMenu);
                    ShopMain.instance.Deactivate();
                    break;

                case ClickType.ShowSpeedPopup:
                    PersistentUI.instance.ShowInfoPanel("The board speed controls how fast you start in the game.");
                    break;

                case ClickType.BackFromLobby:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    PersistentUI.instance.ShowOverlay(isCurtainShown: true, fillTime: 0.4f, addDelay: true);
                    // After the wait, the GUI goes back to the main menu first, then the lobby UI
                    // is turned off, and multiplayer is deactivated last with backToSingleplayer
                    // set.
                    yield return new WaitForSeconds(0.4f);
                    GUIStateMachine.instance.ChangeGUIState(GUIState.MainMenu);
                    LobbyManagerUI.instance.Deactivate();
                    GameManager.instance.DeactivateMultiplayer(backToSingleplayer: true);
                    break;

                case ClickType.BackFromPodium:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    // Unlike the other back buttons, leaving the podium shows no overlay and does
                    // not wait.
                    GameManager.instance.BackToMainMenu(isGame: true);
                    PodiumManagerUI.instance.Deactivate();
                    GUIStateMachine.instance.ChangeGUIState(GUIState.MainMenu);
                    break;

                case ClickType.Facebook:
                    break;

                case ClickType.Twitter:
                    break;

                case ClickType.ShareHighscore:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // Shares only when _Cn.IsConnectedToInternet(true) returns true. The high
                    // score is cast to int and the selected character is passed as its ToString
                    // text.
                    if (_Cn.IsConnectedToInternet(true))
                    {
                        NativeShare.ShareDefault((int)StatisticManager.instance.stats_HighScore, Characters.instance.SelectedCharacter.ToString());
                    }
                    break;

                case ClickType.Revive:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    GameManager.instance.TryRevive();
                    break;

                case ClickType.BackFromGameOver:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    // Same wait as the other overlay branches, then the main menu is restored and
                    // the character overlay is turned off.
                    PersistentUI.instance.ShowOverlay(isCurtainShown: true, fillTime: 0.4f, addDelay: true);
                    yield return new WaitForSeconds(0.4f);
                    GameManager.instance.BackToMainMenu(isGame: true);
                    GUIStateMachine.instance.ChangeGUIState(GUIState.MainMenu);
                    CharOverlayGUI.instance.Deactivate();
                    break;

                case ClickType.ReplayFromGameOver:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // Switches straight to Countdown after the restart request, so the GameOver
                    // screen is replaced without an overlay.
                    GameManager.instance.RestartGame(outGameRestart: true);
                    GUIStateMachine.instance.ChangeGUIState(GUIState.Countdown);
                    CharOverlayGUI.instance.Deactivate();
                    break;

                case ClickType.EndGameFromPause:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    PersistentUI.instance.ShowOverlay(isCurtainShown: true, fillTime: 0.4f, addDelay: true);

                    // After the wait, the game is ended as a quit and DataManager.GameOver runs
                    // before the score is read. The high-score choice below then matches the
                    // EndGame branch and is made after both calls.
                    yield return new WaitForSeconds(0.4f);
                    GameManager.instance.GameOver(GameOverType.Quit, waitForFrame: false);
                    DataManager.instance.GameOver();
                    if (DataManager.instance.GetScore() > 0)
                    {
                        if (DataManager.instance.GetScore() > StatisticManager.instance.stats_HighScore)
                        {
                            GUIStateMachine.instance.ChangeGUIState(GUIState.NewHighscore);
                        }
                        else
                        {
                            GUIStateMachine.instance.ChangeGUIState(GUIState.GameOver);
                        }
                    }
                    else
                    {
                        GUIStateMachine.instance.ChangeGUIState(GUIState.GameOver);
                    }
                    break;

                case ClickType.EndGameFromRevive:
                    break;

                case ClickType.ParaglideBoost:
                    break;

                case ClickType.OpenSettings:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // The settings state is set before the panel is enabled.
                    SettingsStateMachine.instance.ChangeSettingsState(SettingsState.SettingsMenu);
                    SettingsStateMachine.instance.EnableSettingsPanel(true);
                    break;

                case ClickType.GoBackSettings:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    // When CanGoBackToMainMenu returns true, the panel is closed with NoState.
                    // Otherwise the settings menu is shown again and the panel stays open.
                    if (SettingsStateMachine.instance.CanGoBackToMainMenu())
                    {
                        SettingsStateMachine.instance.ChangeSettingsState(SettingsState.NoState);
                        SettingsStateMachine.instance.EnableSettingsPanel(false);
                    }
                    else
                    {
                        SettingsStateMachine.instance.ChangeSettingsState(SettingsState.SettingsMenu);
                    }
                    break;

                case ClickType.SettingsGameCenter:
                case ClickType.SettingsNotifications:
                case ClickType.SettingsCredits:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // All three of these settings buttons open the Credits state.
                    SettingsStateMachine.instance.ChangeSettingsState(SettingsState.Credits);
                    break;

                case ClickType.SettingsThirdPartyLibraries:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    SettingsStateMachine.instance.ChangeSettingsState(SettingsState.ThirdPartyLibraries);
                    break;

                case ClickType.SettingsHelpAndSupport:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    _Cn.SendMail();
                    break;

                case ClickType.ShowPlayerProfile:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // Each Show/Hide pair on CanvasLogicMainMenu passes true or false to the same
                    // method. Show plays the action sound and Hide plays the back sound.
                    CanvasLogicMainMenu.instance.ToggleStatsAndProfilePanel(true);
                    break;

                case ClickType.HidePlayerProfile:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    CanvasLogicMainMenu.instance.ToggleStatsAndProfilePanel(false);
                    break;

                case ClickType.ShowDailyMission:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // Both daily-mission branches pass the same 0.25 value along with the flag.
                    CanvasLogicMainMenu.instance.ShowDailyMissionPopup(true, 0.25f);
                    break;

                case ClickType.HideDailyMission:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    CanvasLogicMainMenu.instance.ShowDailyMissionPopup(false, 0.25f);
                    break;

                case ClickType.ShowAchievements:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    CanvasLogicMainMenu.instance.ToggleAchievements(true);
                    break;

                case ClickType.HideAchievements:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    CanvasLogicMainMenu.instance.ToggleAchievements(false);
                    break;

                case ClickType.ShowLeaderboard:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // Only opening is gated by _Cn.IsConnectedToInternet(true); hiding the
                    // leaderboard always runs.
                    if (_Cn.IsConnectedToInternet(true))
                    {
                        CanvasLogicMainMenu.instance.ToggleLeaderboard(true);
                    }
                    break;

                case ClickType.HideLeaderboard:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    CanvasLogicMainMenu.instance.ToggleLeaderboard(false);
                    break;

                case ClickType.ShowNameSetter:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    CanvasLogicMainMenu.instance.ToggleNameSetter(true);
                    break;

                case ClickType.HideNameSetter:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    CanvasLogicMainMenu.instance.ToggleNameSetter(false);
                    break;

                case ClickType.PrivacyPolicyButton:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    Application.OpenURL(_Cn.link_privacyPolicy);
                    break;

                case ClickType.TermsOfServiceButton:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    Application.OpenURL(_Cn.link_termsOfService);
                    break;

                case ClickType.CheckboxPrivacyPolicy:
                    // These two checkbox branches, DataOptOutButton, Ok and Close only play a
                    // sound in this receiver.
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    break;

                case ClickType.CheckboxInterestBasedAds:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    break;

                case ClickType.ContinueConsent:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    ConsentController.instance.OnContinueClick();
                    break;

                case ClickType.StartGameFromDaily:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // Started on CanvasLogicMainMenu rather than here, so that coroutine keeps
                    // running if this button's GameObject is deactivated.
                    CanvasLogicMainMenu.instance.StartCoroutine(CanvasLogicMainMenu.instance.StartGameFromDaily());
                    break;

                case ClickType.ResetPlayerPrefs:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // DeleteAll removes every key stored through PlayerPrefs for the app, not only
                    // keys set by this class.
                    PlayerPrefs.DeleteAll();
                    PersistentUI.instance.ShowInfoPanel("Successfully reset player prefs..");
                    break;

                case ClickType.ResetAchievements:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    GameSparksManager.Instance.API_Reset_Achievements();
                    break;

                case ClickType.ThrowException:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // No break is needed, since the throw leaves the switch and ends this routine.
                    throw new System.Exception("Debug exception thrown by user..");

                case ClickType.DataOptOutButton:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    break;

                case ClickType.AddCoins:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    // The message below states the amount as text, so it must be edited together
                    // with the 20000 passed here.
                    DataManager.instance.AdjustTotalCoins(true, 20000, true);
                    PersistentUI.instance.ShowInfoPanel("Added 20,000 coins to your account..");
                    break;

                case ClickType.MoreApps:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    Application.OpenURL(_Cn.link_android_aldevik);
                    break;

                case ClickType.Ok:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonAction);
                    break;

                case ClickType.Close:
                    audioManager.PlaySoundEffect(SoundEffects.GUIButtonBack);
                    break;
            }
        }
    }
}
