/*
 * Fills the pause screen. On entry it shows the skipass total (banked plus collected this level)
 * and gives the sound button one of three looks from the saved music and SFX flags: all on, all
 * off or mixed. OnSoundButtonClick moves between those looks and tells AudioManager to switch
 * music and SFX together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
    public class CanvasLogicPause : CanvasLogic
    {
        //Text
        [SerializeField]
        private Text totalTicketsText;

        //Sound Buttons
        [Header("Sound Buttons")]
        [SerializeField]
        private GameObject audioOnObj;

        [SerializeField]
        private GameObject audioMixedObj;

        /// <summary>
        /// Both read saved flags that default to on, so a first run shows the all-on icon.
        /// </summary>
        private bool isMusicOn
        {
            get { return PlayerPrefsX.GetBool("prefs_playAudio_Music", true); }
        }
        private bool isSFXOn
        {
            get { return PlayerPrefsX.GetBool("prefs_playAudio_SFX", true); }
        }

        public override void OnEnter()
        {
            //Ticket Counter Text
            totalTicketsText.text = _Cn.BigNumberFormatted(DataManager.instance.GetTotalCoins(Currencies.skipass) + DataManager.instance.GetLevelCoins(Currencies.skipass, false), _Cn.digits_6, false);

            //Sound Buttons
            audioMixedObj.SetActive(false);

            if (isMusicOn && isSFXOn)
            {
                audioOnObj.SetActive(true);
            }
            else if (!isMusicOn && !isSFXOn)
            {
                audioOnObj.SetActive(false);
            }
            else
            {
                audioOnObj.SetActive(false);
                audioMixedObj.SetActive(true);
            }
        }

        public void OnSoundButtonClick()
        {
            // The mixed icon means exactly one of music and SFX is on, and a click here turns both
            // off.
            if (audioMixedObj.activeSelf)
            {
                //If music is on,.
                audioMixedObj.SetActive(false);
                audioOnObj.gameObject.SetActive(false);
                AudioManager.instance.ToggleBothMusicAndSFX(false);
            }
            else
            {
                //If isSoundMusicActive is turned on, it means that the music is currently Off.
                bool isSoundMusicActive = !audioOnObj.activeSelf;

                audioOnObj.gameObject.SetActive(isSoundMusicActive);
                AudioManager.instance.ToggleBothMusicAndSFX(isSoundMusicActive);

                //Play a sound for turning on SFX.
                AudioManager.instance.PlaySoundEffect(SoundEffects.GUIButtonAction);
            }
        }
    }
}
