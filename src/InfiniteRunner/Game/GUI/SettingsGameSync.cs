using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
	/// <summary>
	/// Logic for the game sync settings.
	/// </summary>
	public class SettingsGameSync : MonoBehaviour {
		/// <summary>
		/// Game object containing all popups as children.
		/// </summary>
        [SerializeField]
        GameObject container;

		#region Game Sync Game Service //////////////////////////////////////////////////
		/// <summary>
		/// Popup GameService Sync new
		/// </summary>
		[Header("Sync Popup")]
		[SerializeField]
		GameObject popupSync;
		[SerializeField]
		Text descriptionTexSync;
		[SerializeField]
		Button acceptButtonSync;
		[SerializeField]
		Button declineButtonSync;
		[SerializeField]
		Button closeButtonSync;
		#endregion ////////////////////////////////////////////////////////////////

		#region Restore Player Data 
		/// <summary>
		/// Popup possible restore of player data.
		/// </summary>
		[Header("Restore Popup")]
		[SerializeField]
		GameObject popupRestore;
		[SerializeField]
		Text descriptionTexRestore;
		[SerializeField]
		Button acceptButtonRestore;
		[SerializeField]
		Button declineButtonRestore;
		[SerializeField]
		Button closeButtonRestore;

		[SerializeField]
		GameObject scoreObject;
		[SerializeField]
		GameObject skipassObject;
		[SerializeField]
		Text skipassText;
		[SerializeField]
		Text highscoreText;
		#endregion

		bool isNewPlayer = true;
		bool automaticSwitch = true;

		private void OnEnable()
        {
            OnEnableGameServiceSync();
            OnEnableRestore();
			ConnectionManager.GameServiceSyncSwitch += HandleGameServiceSyncSwitch;
        }

		private void OnDisable()
		{
			declineButtonSync.onClick.RemoveListener(OnClickDecline);
			closeButtonSync.onClick.RemoveListener(OnClickDecline);
			acceptButtonSync.onClick.RemoveListener(OnClickAccept);
			declineButtonRestore.onClick.RemoveListener(OnClickDecline);
			closeButtonRestore.onClick.RemoveListener(OnClickDecline);
			acceptButtonRestore.onClick.RemoveListener(OnClickAccept);
			ConnectionManager.GameServiceSyncSwitch -= HandleGameServiceSyncSwitch;
		}

        #region Game Service Sync
		void OnEnableGameServiceSync()
		{
			declineButtonSync.onClick.AddListener(OnClickDecline);
			closeButtonSync.onClick.AddListener(OnClickDecline);
			acceptButtonSync.onClick.AddListener(OnClickAccept);
		}

        /// <summary>
        /// called by main menu
        /// </summary>
        public void OnClickGameServiceSync()
        {
			AudioManager.instance.PlaySoundEffect(SoundEffects.GUIButtonAction);
			EnableDialog(true);
        }

		void OnClickDecline()
		{
			AudioManager.instance.PlaySoundEffect(SoundEffects.GUIButtonBack);
			#if UNITY_ANDROID
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
			#endif
			EnableDialog(false);
		}

		void OnClickAccept()
		{
			AudioManager.instance.PlaySoundEffect(SoundEffects.GUIButtonAction);
			ConnectionManager.instance.AuthenticateOverGameServiceAndSync(automaticSwitch);
			EnableDialog(false);
        }

        #endregion

        #region Dialog
		void HandleGameServiceSyncSwitch(RestorePlayerData<string, int, long> restorePlayerData)
		{
			EnableDialog(true, restorePlayerData.displayName, false, restorePlayerData.skipassAmount, restorePlayerData.highscore);
		}

		void EnableDialog(bool enable, string displayName = "", bool newPlayer = true, int skipasses = 0, long highscore = 0)
		{
			if (!enable)
			{
				popupSync.SetActive(false);
				popupRestore.SetActive(false);
				container.SetActive(false);
				return;
			}
			
			if (newPlayer)
			{
				#if UNITY_ANDROID
				descriptionTexSync.text = _Cn.text_gameSync_googlePlay_popup;
				skipassObject.SetActive(false);
				scoreObject.SetActive(false);
				#elif UNITY_IOS
				descriptionTexSync.text = _Cn.text_gameSync_gameCenter_popup;
				#endif
				popupSync.SetActive(true);
				popupRestore.SetActive(false);
				container.SetActive(true);
				automaticSwitch = false;
			}
			else
			{
                if (!displayName.Equals(string.Empty))
                {
                    descriptionTexRestore.text
						= _Cn.text_gameSync_restore_one_popup + displayName + _Cn.text_gameSync_restore_two_popup;
                    skipassObject.SetActive(true);
                    skipassText.text = _Cn.BigNumberFormatted(skipasses);
                    scoreObject.SetActive(true);
                    highscoreText.text = _Cn.BigNumberFormatted(highscore);

                    popupSync.SetActive(false);
					popupRestore.SetActive(true);
					container.SetActive(true);
					automaticSwitch = true;
                }
				else
				{
					Debug.LogError("Connection to Game Service failed.");
				}
			}
		}
		#endregion

		#region Restore Player Data
		void OnEnableRestore()
		{
			declineButtonRestore.onClick.AddListener(OnClickDecline);
			closeButtonRestore.onClick.AddListener(OnClickDecline);
			acceptButtonRestore.onClick.AddListener(OnClickAccept);
		}
		#endregion
	}
}
