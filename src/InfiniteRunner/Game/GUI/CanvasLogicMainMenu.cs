/*
 * Runs the main menu. On entry it shows the selected character's avatar and the daily mission
 * state. It opens and closes the profile, achievements, leaderboard and username panels, and fades
 * the daily mission popup. Username editing strips the characters in invalidChars and enables the
 * confirm button only for names of three or more characters. A confirmed name is stored in
 * PlayerPrefs, every UsernameGetter is refreshed, and the change is sent to GameSparks. While the
 * popup is open and the mission is unfinished, Update shows the time left until local midnight.
 */
using UnityEngine.UI;
using System.Collections;
using UnityEngine;

namespace InfiniteRunner.Game.GUI
{
	public class CanvasLogicMainMenu : CanvasLogic
	{
		public static CanvasLogicMainMenu instance;

		[Header("Consent")]
		[SerializeField]
		private GameObject consentFormPanel;
		[Header("Player Profile")]
		[SerializeField]
		private GameObject statsAndProfilePanel;
		[Header("Username Setter")]
		[SerializeField]
		private GameObject usernameSetterPanel;
		[SerializeField]
		private InputField usernameInput;
		[SerializeField]
		private UsernameGetter[] usernameGetters;
		[SerializeField]
		private GameObject setNameButtonEnabled;
		[SerializeField]
		private GameObject setNameButtonDisabled;

		[Header("Daily Missions")]
		[SerializeField]
		private GameObject dailyMissionPopup;
		[SerializeField]
		private CanvasGroup dailyMissionCanvasGroup;
		[SerializeField] private GameObject dailyMissionIncomplete, dailyMissionComplete;
		[SerializeField]
		private Text dailyMissionDescriptionText;
		[SerializeField]
		private Text dailyMissionTimeLeftText;

		[Header("Achievements")]
		[SerializeField]
		private GameObject achievementsPanel;

		[Header("Leaderboard")]
		[SerializeField]
		private GameObject leaderboardPanel;

		[Header("Character Avatars")]
		[SerializeField]
		private Image avatarImage;
		[SerializeField]
		private Sprite[] characterAvatars;

		/// <summary>
		/// Characters barred from usernames. Both the live input check and the final sanitizing
		/// pass read this list.
		/// </summary>
		char[] invalidChars = new char[] { ' ', '<', '>', '\\', '/', '=', '"', '\'', '`', '°', '~', '^', '%', '¬', '|' };
		void Awake()
		{
			instance = this;
			// Turning the panel on and straight off again makes Unity run Awake on its components
			// while it stays hidden.
			statsAndProfilePanel.SetActive(true);
			statsAndProfilePanel.SetActive(false);
		}
		public override void OnEnter()
		{
			SetAvatar(Characters.instance.SelectedCharacter);

			if(AchievementManager.instance.IsDailyMissionCompleted())
			{
				dailyMissionIncomplete.SetActive(false);
				dailyMissionComplete.SetActive(true);
			}
			else
			{
				dailyMissionIncomplete.SetActive(true);
				dailyMissionComplete.SetActive(false);
			}
		}
		private void SetAvatar(CharName charName)
		{
			// The CharName value is used directly as an index, so characterAvatars must be ordered
			// to match it.
			avatarImage.sprite = characterAvatars[(int)charName];
		}
		public void ToggleStatsAndProfilePanel(bool show)
		{
			statsAndProfilePanel.SetActive(show);

			if (show)
			{
				PanelLogicStats.instance.UpdateStats();
			}
		}
		public void SetDailyMissionPopupData(string dailyMissionDescription, int dailyMissionReward)
		{
			// Every period is removed, not just a trailing one. For example, "Collect 500 coins."
			// with reward 5 becomes "Collect 500 coins", then a new line with " and win 5 ski
			// passes!".
			dailyMissionDescriptionText.text = dailyMissionDescription.Replace(".", string.Empty) + "\n and win " + dailyMissionReward + " ski passes!";
		}
		public void ShowDailyMissionPopup(bool show, float time)
		{
			StartCoroutine(ShowDailyMissionSmooth(show, time));
		}
		/// <summary>
		/// Alpha moves by 1/time per second, so a full fade takes about time seconds. Showing
		/// resets alpha to 0 first. Hiding starts from the current alpha and deactivates the popup
		/// only once alpha reaches 0.
		/// </summary>
		private IEnumerator ShowDailyMissionSmooth(bool active, float time)
		{
			if (active)
			{
				dailyMissionCanvasGroup.alpha = 0f;
				dailyMissionPopup.SetActive(true);
				while (dailyMissionCanvasGroup.alpha < 1f)
				{
					dailyMissionCanvasGroup.alpha += 1f / time * Time.deltaTime;
					yield return null;
				}
			}
			else
			{
				while (dailyMissionCanvasGroup.alpha > 0f)
				{
					dailyMissionCanvasGroup.alpha -= 1f / time * Time.deltaTime;
					yield return null;
				}
				dailyMissionPopup.SetActive(false);
			}
		}
		public IEnumerator StartGameFromDaily()
		{
			PanelAnimator.instance.Clicked();
			// Waits for the 0.6 second fade-out to finish before the game starts.
			yield return StartCoroutine(ShowDailyMissionSmooth(false, 0.6f));
			GameManager.instance.StartGame(GameStartFrom.Menu);
		}
		public void ToggleAchievements(bool show)
		{
			achievementsPanel.SetActive(show);
		}
		public void ToggleLeaderboard(bool show)
		{
			leaderboardPanel.SetActive(show);
		}
		public void ToggleNameSetter(bool show)
		{
			if (show)
			{
				// Fills the field with the saved name, then sets the buttons to match its length.
				usernameInput.text = PlayerPrefs.GetString("prefs_PlayerUsername", null);
				ToggleSetNameButtonsDynamically();
			}

			usernameSetterPanel.SetActive(show);
		}
		public void SetName()
		{
			AudioManager.instance.PlaySoundEffect(SoundEffects.GUIButtonBack);

			// Sanitizing runs before the length check. So "a b" becomes "ab", is rejected as too
			// short, and the panel stays open.
			usernameInput.text = SanitizeUsernameInput(usernameInput.text);

			if (isUsernameInputNullOrTooShort(usernameInput.text))
				return;

			PlayerPrefs.SetString("prefs_PlayerUsername", usernameInput.text);

			ToggleNameSetter(false);

			// The getters read the name back from PlayerPrefs, so this must follow the SetString
			// call.
			UpdateNames();

			GameSparksManager.Instance.API_ChangeUserDetailsRequest();
		}
		public void UpdateNames()
		{
			for (int i = 0; i < usernameGetters.Length; i++)
			{
				usernameGetters[i].SetNameFromPlayerPrefs();
			}
		}
		private void ToggleSetNameButtons(bool isBtnEnabled)
		{
			setNameButtonEnabled.SetActive(isBtnEnabled);
			setNameButtonDisabled.SetActive(!isBtnEnabled);
		}
		public void OnInputValueChanged()
		{

			// Only the last typed character is checked, and only once the text has at least three
			// characters. If that character is barred, every copy of it is removed. For example,
			// "ab<" becomes "ab", and the buttons then switch to disabled.
			if (!isUsernameInputNullOrTooShort(usernameInput.text))
			{
				for (int i = 0; i < invalidChars.Length; i++)
				{
					if (usernameInput.text[usernameInput.text.Length - 1] == invalidChars[i])
					{
						usernameInput.text = usernameInput.text.Replace(invalidChars[i].ToString(), string.Empty);
						break;
					}
				}
			}

			ToggleSetNameButtonsDynamically();
		}
		private void ToggleSetNameButtonsDynamically()
		{
			if (isUsernameInputNullOrTooShort(usernameInput.text))
			{
				ToggleSetNameButtons(false);
			}
			else
			{
				ToggleSetNameButtons(true);
			}
		}
		private bool isUsernameInputNullOrTooShort(string name)
		{
			if (string.IsNullOrEmpty(name) || name.Length < 3)
			{
				return true;
			}

			return false;
		}

		private string SanitizeUsernameInput(string name)
		{
			string sanitizedName = name;

			foreach(char c in name)
			{
				for (int i = 0; i < invalidChars.Length; i++)
				{
					if (c == invalidChars[i])
					{
						// Replace drops all copies at once, so later matches of the same character
						// find nothing left to remove.
						sanitizedName = sanitizedName.Replace(c.ToString(), string.Empty);
						break;
					}
				}
			}

			return sanitizedName;
		}
		#region Update

		private void Update()
		{
			if (!AchievementManager.instance.IsDailyMissionCompleted() && dailyMissionPopup.activeSelf)
			{	
				// Gives the time left until local midnight. For example, at 18:30:15 this shows
				// 05h 29m 45s.
				System.TimeSpan diff = System.TimeSpan.FromHours(24) - System.DateTime.Now.TimeOfDay;
				string time = string.Format("{0:00}<size=22>h</size> {1:00}<size=22>m</size> {2:00}<size=22>s</size>", ((int)diff.TotalHours), diff.Minutes, diff.Seconds);
				dailyMissionTimeLeftText.text = time + " Left";
			}
		}
		#endregion
	}
}
