/*
 * Shows one settings panel at a time, with each panel indexed by its SettingsState value.
 * ChangeSettingsState hides the current panel, shows the new one and records the previous state.
 * ShowSettingsPanel toggles a panel and calls the OnLeave or OnEnter hooks of its SettingsLogic.
 * It also updates the back-to-main-menu flag. Start shows the NoState panel, hides the settings
 * canvas and leaves every later state's panel hidden.
 */
using UnityEngine;
using UnityEngine.UI;

using InfiniteRunner.Game;

namespace InfiniteRunner.Game.GUI
{
	public class SettingsStateMachine : MonoBehaviour
	{
		/// <summary>
		/// Singleton
		/// </summary>
		public static SettingsStateMachine instance;

        [Space(15.0f)] [SerializeField] private Canvas settingsPanel;
        
        /// <summary>
        /// Indexed by (int)SettingsState, so the array must hold an entry for every state up to
        /// MaxSettingsState.
        /// </summary>
        public Canvas[] panels = new Canvas[3];

        /// <summary>
        /// Set by every ShowSettingsPanel call that passes the array checks, hide or show, so it
        /// reflects the state passed in most recently.
        /// </summary>
        private bool canGoBackToMainMenu;
		private SettingsState settingsState;
		private SettingsState lastState;
		public SettingsState LastState { get { return lastState; } }

		private void Awake()
		{
			instance = this;
		}

		private void Start()
		{
			ShowSettingsPanel(SettingsState.NoState, true);
			EnableSettingsPanel(false);
			// Every state from SettingsMenu up to, but not including, MaxSettingsState is hidden and gets
			// OnLeave.
			for (SettingsState state = SettingsState.SettingsMenu; state < SettingsState.MaxSettingsState; state++)
				ShowSettingsPanel(state, false);
		}

		public void ChangeSettingsState(SettingsState state)
		{
			// Re-selecting the current state returns early, so OnLeave and OnEnter don't run
			// again.
			if (state == settingsState)
			{
				return;
			}
			else
			{
				// Hiding before showing runs the old panel's OnLeave before the new one's OnEnter,
				// and leaves the flag matching the new state.
				ShowSettingsPanel(settingsState, false);
				ShowSettingsPanel(state, true);
                
                lastState = settingsState;
                settingsState = state;
            }
		}

		public void ShowSettingsPanel(SettingsState state, bool show)
		{
			// With three panels, any state whose value is 3 or more is rejected here.
			if (state >= (SettingsState)panels.Length)
			{
				Debug.LogError("Enlarge array of Settings panels in Game Inspector!");
				return;
			}
			
			if (panels[(int)state] == null)
			{
				Debug.LogError("Assign panels to array of Settings panels in Game Inspector!");
				return;
			}

			if (state == SettingsState.SettingsMenu || state == SettingsState.NoState)
			{
				canGoBackToMainMenu = true;
			}
			else
			{
				canGoBackToMainMenu = false;
			}

			SettingsLogic panelLogic = panels[(int)state].gameObject.GetComponent<SettingsLogic>();
			// OnLeave runs while the panel is still active, and OnEnter runs only after it has
			// been activated.
			if (!show && panelLogic != null)
				panelLogic.OnLeave();
			panels[(int)state].gameObject.SetActive(show);
			if (show && panelLogic != null)
				panelLogic.OnEnter();
		}

		public void EnableSettingsPanel(bool show)
		{
			settingsPanel.gameObject.SetActive(show);
		}

		public bool CanGoBackToMainMenu()
		{
			return canGoBackToMainMenu;
		}
    }
}
