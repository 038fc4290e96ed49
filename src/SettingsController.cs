using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

using InfiniteRunner.InfiniteGenerator;
using VacuumShaders.CurvedWorld;
using UnityEngine.SceneManagement;
using SIS;
using InfiniteRunner.Game;
using InfiniteRunner.Game.GUI;

/// <summary>
/// Class reads out user preferences for the game.
/// Controles the settings menu of the application. <i> UI based </i>
/// </summary>
public class SettingsController : MonoBehaviour
{
    /// <summary>
    /// Headers to all _UI_ elements in the inspector
    /// </summary>
    [Header("Sound")]
    #region MusicAndSounds
    /// <summary>
    /// reference to the music switch
    /// </summary>
    [SerializeField]
    CustomSwitch musicSwitch;
    /// <summary>
    /// reference to the SFX switch
    /// </summary>
    [SerializeField]
    CustomSwitch sfxSwitch;
    #endregion

    /// <summary>
    /// Headers to all _UI_ elements in the inspector
    /// </summary>
    [Header("Game Sync")]
    #region GameSync Connections
    /// <summary>
    /// reference to the connect button
    /// </summary>
    [SerializeField]
    Button connectButton;
    /// <summary>
    /// reference to button shadow image
    /// </summary>
    [SerializeField]
    Image connectButtonShadow;
    /// <summary>
    /// reference to button background UIGradient
    /// </summary>
    [SerializeField]
    UIGradient connectButtonBackground;
    /// <summary>
    /// reference to text in the button
    /// </summary>
    [SerializeField]
    Text connectText;
    /// <summary>
    /// reference to text in the button description
    /// </summary>
    [SerializeField]
    Text connectDescription;
    /// <summary>
    /// reference to button icon in the button
    /// </summary>
    [SerializeField]
    Image connectButtonIcon;
    /// <summary>
    /// serialized Android icon
    /// </summary>
    [SerializeField]
    Sprite GooglePlayIcon;
    /// <summary>
    /// serialized iOS icon
    /// </summary>
    [SerializeField]
    Sprite GameCenterIcon;
    #endregion
    
    /// <summary>
    /// Headers to all _UI_ elements in the inspector
    /// </summary>
    [Header("Other")]
    #region UI Connections
    /// <summary>
    /// reference to tutorial enable switch
    /// </summary>
    [SerializeField]
    CustomSwitch tutorialSwitch;
    /// <summary>
    /// reference to interest based ads switch
    /// </summary>
    [SerializeField]
    CustomSwitch interestBasedAdsSwitch;
    /// <summary>
    /// game object that contains the debug settings
    /// </summary>
    [SerializeField]
    GameObject debugSettings;
    /// <summary>
    /// Not referenced by any of the methods in this class; assigned in the inspector.
    /// </summary>
    [SerializeField]
    RectTransform rectSettings;
    [SerializeField]
    ScrollRect scrollRectSettings;
    /// <summary>
    /// Default value for the settings grid offset; not read by the methods in this class.
    /// </summary>
    float gridOffsetTop = -1575f;
    #endregion

    #region Normal Methodes
    /// <summary>
    /// returns current user preferences
    /// </summary>
    /// <value><c>true</c> if this instance is music on; otherwise, <c>false</c>.</value>
    private bool IsMusicOn { get { return PlayerPrefsX.GetBool("prefs_playAudio_Music", true); } }
    /// <summary>
    /// returns current user preferences
    /// </summary>
    /// <value><c>true</c> if this instance is sfx on; otherwise, <c>false</c>.</value>
    private bool IsSFXOn { get { return PlayerPrefsX.GetBool("prefs_playAudio_SFX", true); } }
    /// <summary>
    /// returns current user preferences
    /// </summary>
    /// <value><c>true</c> if this instance is tutorial done; otherwise, <c>false</c>.</value>
    private bool IsTutorialDone { get { return PlayerPrefsX.GetBool("prefs_TutorialDone", false); } set { PlayerPrefsX.SetBool("prefs_TutorialDone", value); } }
    /// <summary>
    /// returns current user preferences
    /// </summary>
    /// <value><c>true</c> if this instance is interestbasedAdsOn; otherwise, <c>false</c>.</value>
    private bool IsInterestBasedAds { get { return PlayerPrefsX.GetBool("prefs_interestBasedAds", false); } set { PlayerPrefsX.SetBool("prefs_interestBasedAds", value); } }
    #endregion
    #region Built in functions 

	/// <summary>
	/// Switches are set from the stored preferences before any listener is attached, so the initial
	/// SetSwitch calls cannot fire the change handlers a second time.
	/// </summary>
	private void OnEnable()
    {
        //set values for switches based on current user preferences
        musicSwitch.SetSwitch(IsMusicOn);
        // Each handler is called directly after SetSwitch so the audio, the tutorial flag and the
        // ads preference match the switch even when no value-changed event fires.
        OnMusicChange(musicSwitch);
        sfxSwitch.SetSwitch(IsSFXOn);
        OnSFXChange(sfxSwitch);
        // The switch shows the inverse of the stored flag: on means the tutorial will be shown,
        // which is stored as not done.
        tutorialSwitch.SetSwitch(!IsTutorialDone);
        OnTutorialChange(tutorialSwitch);
        interestBasedAdsSwitch.SetSwitch(IsInterestBasedAds);
        OnInterestBasedAdsChange(interestBasedAdsSwitch);

        /* 
         * bug fix with switches
         * first few frames when a switch is onEnable, its position of indicator is calculating itself 
         */
        musicSwitch.EnableTransition(true);
        // Transitions are enabled only after the initial positions are set, so the indicator does
        // not animate from its default position on open.
        sfxSwitch.EnableTransition(true);
        tutorialSwitch.EnableTransition(true);
        interestBasedAdsSwitch.EnableTransition(true);

        //hook up UI events with functions
        musicSwitch.GetComponent<Switch>().onValueChanged.AddListener((a) => OnMusicChange(musicSwitch));
        // The lambdas ignore the event value and read isSwitchOn from the CustomSwitch instead.
        // OnDisable removes every listener, so re-enabling does not stack duplicate handlers.
        sfxSwitch.GetComponent<Switch>().onValueChanged.AddListener((a) => OnSFXChange(sfxSwitch));
        tutorialSwitch.GetComponent<Switch>().onValueChanged.AddListener((a) => OnTutorialChange(tutorialSwitch));
        interestBasedAdsSwitch.GetComponent<Switch>().onValueChanged.AddListener((a) => OnInterestBasedAdsChange(interestBasedAdsSwitch));

        // The Google Play icon is set on every platform, even though a Game Center sprite is also
        // serialized.
        connectButtonIcon.sprite = GooglePlayIcon;
        // A stored sync flag shows the button as already connected and disabled. With no stored
        // value, the button is active.
        if (PlayerPrefsX.GetBool("prefs_gameServiceSync", false))
            EnableConnectButton(false);
        else
            EnableConnectButton(true);

        // An authentication success callback passes its bool straight in as the enable argument.
        // It must be unsubscribed in OnDisable so a disabled panel is not updated.
        ConnectionManager.GameServiceAuthenticationSucceded += EnableConnectButton;
    }

    /// <summary>
    /// False shows the connected state: pale colours, no shadow, not clickable. True shows the
    /// green Connect call to action. Only the Android texts are used for either state.
    /// </summary>
    private void EnableConnectButton(bool enable)
    {
        if (!enable)
        {
            connectText.text = _Cn.text_android_connected;
            connectDescription.text = _Cn.description_android_connected;
            connectButton.interactable = false;
            connectText.color = new Color32(95, 155, 204, 255);
            connectDescription.color = new Color32(95, 155, 204, 255);
            connectButtonBackground.m_color1 = new Color32(223, 238, 251, 255);
            connectButtonBackground.m_color2 = new Color32(223, 238, 251, 255);
            connectButtonShadow.gameObject.SetActive(false);
        }
        else
        {
            connectText.text = _Cn.text_android_connect;
            connectDescription.text = _Cn.description_android_connect;
            connectButton.interactable = true;
            connectText.color = new Color32(255, 255, 255, 255);
            connectDescription.color = new Color32(255, 255, 255, 255);
            connectButtonBackground.m_color1 = new Color32(46, 204, 147, 255);
            connectButtonBackground.m_color2 = new Color32(28, 189, 135, 255);
            connectButtonShadow.gameObject.SetActive(true);
        }
        // Toggling the gradient's object off and on forces the new m_color1 and m_color2 values to
        // be applied.
        connectButtonBackground.gameObject.SetActive(false);
        connectButtonBackground.gameObject.SetActive(true);
    }

    /// <summary>
    /// Removes every listener on the four switches, including any added outside this class, and the
    /// static event subscription.
    /// </summary>
    private void OnDisable()
    {
        //bug fix: removed listeners on disable
        musicSwitch.GetComponent<Switch>().onValueChanged.RemoveAllListeners();
        sfxSwitch.GetComponent<Switch>().onValueChanged.RemoveAllListeners();
        tutorialSwitch.GetComponent<Switch>().onValueChanged.RemoveAllListeners();
        interestBasedAdsSwitch.GetComponent<Switch>().onValueChanged.RemoveAllListeners();
        ConnectionManager.GameServiceAuthenticationSucceded -= EnableConnectButton;
    }

    #endregion

    #region UI Event
    /// <summary>
    /// action for the music switch
    /// </summary>
    /// <param name="change">In game switch</param>
    public void OnMusicChange(CustomSwitch change)
    {
        AudioManager.instance.ToggleMusic(change.isSwitchOn);
    }

    /// <summary>
    /// action for the sfx switch
    /// </summary>
    /// <param name="change">In game switch</param>
    public void OnSFXChange(CustomSwitch change)
    {
        AudioManager.instance.ToggleSoundEffects(change.isSwitchOn);
    }

    /// <summary>
    /// action for the tutorial switch
    /// </summary>
    /// <param name="change">In game switch</param>
    public void OnTutorialChange(CustomSwitch change)
    {
        // The stored flag is the inverse of the switch: the switch on means the tutorial is not
        // done.
        IsTutorialDone = !change.isSwitchOn;
        GameManager.instance.showTutorial = change.isSwitchOn;
        //to have the delay of second tile correct
        InfiniteObjectGenerator.instance.RecreateStartupObjects();
    }

    /// <summary>
    /// action for the interest based ads switch
    /// </summary>
    /// <param name="change">In game switch</param>
    public void OnInterestBasedAdsChange(CustomSwitch change)
    {
        IsInterestBasedAds = change.isSwitchOn;
    }
    #endregion
}
