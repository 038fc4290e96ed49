/*
 * Keeps one GUI state at a time, each tied to a canvas by its enum value, and switches menu and
 * in-game music to match. ChangeGUIState hides the current canvas, shows the new one, records the
 * previous state in lastState, and then chooses music from IsMenu, IsInGame and IsRestart.
 * ShowCanvas calls a canvas's CanvasLogic OnLeave before deactivating it and OnEnter after
 * activating it.
 */
using UnityEngine;

namespace InfiniteRunner.Game.GUI
{
    public class GUIStateMachine : MonoBehaviour
    {

        /// <summary>
        /// Set in Awake. A later instance that wakes overwrites it.
        /// </summary>
        public static GUIStateMachine instance;

        /// <summary>
        /// Holds the enum's default value until the first ChangeGUIState call.
        /// </summary>
        GUIState guiState;

        /// <summary>
        /// Indexed by (int)GUIState. The size of 13 can be changed in the inspector.
        /// </summary>
        public Canvas[] canvases = new Canvas[13];

        private AudioManager audioManager;

        private GUIState lastState;
        public GUIState LastState
        {
            get { return lastState; }
        }

        public void Awake()
        {
            instance = this;
        }

        public void Start()
        {
            audioManager = AudioManager.instance;

            ShowCanvas(GUIState.MainMenu, true);

            // MainMenu is shown and every later state, Countdown through NewHighscore, is hidden.
            for (int i = (int)GUIState.Countdown; i < (int)GUIState.MaxGUIState; i++)
            {
                ShowCanvas((GUIState)i, false);
            }

            if (IsMenu())
                audioManager.PlayMenuMusic(true);
        }

        public void ChangeGUIState(GUIState state)
        {
            // Asking for the current state again does nothing, so no canvas is toggled and no
            // music is restarted.
            if (state == guiState)
                return;

            ShowCanvas(guiState, false);
            ShowCanvas(state, true);

            lastState = guiState;
            guiState = state;

            if (IsMenu())
                audioManager.PlayMenuMusic(true);
            else
                audioManager.PlayMenuMusic(false);

            // States that are neither menu nor in-game, such as NewHighscore, stop both music
            // tracks.
            if (IsInGame())
            {
                // Example: going from GameOver to Countdown resets the in-game track before
                // playing it, while going from InGame to Countdown keeps it going.
                if (IsRestart())
                    audioManager.ResetInGameMusic();

                audioManager.PlayInGameMusic(true);
            }
            else
            {
                audioManager.PlayInGameMusic(false);
            }
        }

        /// <summary>
        /// guiState is left as it is, so a later ChangeGUIState to this same state returns early
        /// and does not show the canvas again.
        /// </summary>
        public void HideCurrentCanvas()
        {
            ShowCanvas(guiState, false);
        }

        public void ShowCanvas(GUIState state, bool show)
        {
            // Out-of-range indices and empty slots are logged and skipped instead of throwing.
            if ((int)state >= canvases.Length)
            {
                Debug.LogError("Enlarge array of canvases in Game Inspector");
                return;
            }

            if (canvases[(int)state] == null)
            {
                Debug.LogError("Assign canvas to array of canvases in Game Inspector");
                return;
            }

            Debug.Log("Gui State " + state + " is " + (show == true ? " shown." : "hidden."));

            CanvasLogic cl = canvases[(int)state].gameObject.GetComponent<CanvasLogic>();

            // OnLeave runs while the canvas is still active, and OnEnter runs once it is active
            // again.
            if (!show && cl != null)
                cl.OnLeave();

            canvases[(int)state].gameObject.SetActive(show);

            if (show && cl != null)
                cl.OnEnter();
        }

        public bool IsMenu()
        {
            if (guiState.ToString().Equals(GUIState.MainMenu.ToString())
             || guiState.ToString().Equals(GUIState.Shop.ToString())
             || guiState.ToString().Equals(GUIState.MultiplayerLobby.ToString())
             || guiState.ToString().Equals(GUIState.GameOver.ToString()))
            {
                return true;
            }

            return false;
        }

        public bool IsInGame()
        {
            if (guiState.ToString().Equals(GUIState.InGame.ToString())
             || guiState.ToString().Equals(GUIState.Countdown.ToString()))
            {
                return true;
            }

            return false;
        }

        public bool IsRestart()
        {
            if (lastState.ToString().Equals(GUIState.MainMenu.ToString())
             || lastState.ToString().Equals(GUIState.GameOver.ToString()))
            {
                return true;
            }
            return false;
        }

    }//End of class GUIStateMachine
}
