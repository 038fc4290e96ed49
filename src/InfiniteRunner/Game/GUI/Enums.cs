using UnityEngine;

namespace InfiniteRunner.Game.GUI
{
	/// <summary>
	/// Values are implicit and sequential, matching the numbers in the trailing comments; keep them
	/// in sync when reordering.
	/// </summary>
	public enum GUIState
	{
	    MainMenu,               // 0
	    Countdown,              // 1
	    InGame,                 // 2
	    GameOver,               // 3
	    Pause,                  // 4
	    Tutorial,               // 5
	    Missions,               // 6
        Revive,                 // 7
		Shop,					// 8
        MultiplayerLobby,       // 9
        Podium,                 // 10
        Error,                  // 11
        BuySkipasses,                 // 12
        NewHighscore,                 // 13
        /// <summary>
        /// MaxGUIState is a count sentinel, so real states must be added above it or loops and
        /// arrays sized by it will miss them.
        /// </summary>
        MaxGUIState             // 14 <- Nothing behind this one !!!!
	}

    // The enums in here connect the buttons with determining what option to give to the scripts

    public enum ClickType
    {
        // Main menu
        StartGame,              
        Multiplayer,
        Stats,
        Shop,
        Missions,
        ToggleTutorial,
        ShowMenu,
        ShowPlayerProfile,
        HidePlayerProfile,
        ShowDailyMission,
        HideDailyMission,
        ShowAchievements,
        HideAchievements,
        ShowLeaderboard,
        HideLeaderboard,
        ShowNameSetter,
        HideNameSetter,

        // Game element
        EndGame = 20,                // 20
        Restart,
        MainMenuFromMenu,
        MainMenuFromGame,
        Pause,
        ResumeCross,
        Revive,
        EndGameFromRevive,
        ParaglideBoost,
        BackFromGameOver,
        ReplayFromGameOver,
        EndGameFromPause,

        // Shop
        StorePurchase = 40,              // 40
        StoreSelect,
        StoreNext,
        StorePrevious,
        StoreTogglePowerUps,
        BackFromStore,
        ShowSpeedPopup,

        // MultiPlayer
        BackFromLobby = 50,              // 50
        BackFromPodium,

        // Social
        Facebook = 60,                   // 60
        Twitter,
        ShareHighscore,

        // Settings
        OpenSettings,               // 63
        GoBackSettings,
        SettingsSound,
        SettingsGameCenter,         // 66
        SettingsNotifications,      // 67
        SettingsPrivacyPolicy,
        SettingsTermsOfService,
        SettingsCredits,
        SettingsHelpAndSupport,

        // Pause screen
        ResumeButton,               // 72
        /// <summary>
        /// Numbers after this point keep counting from 72, so adding a member earlier moves every
        /// later value.
        /// </summary>
        PrivacyPolicyButton,        // 73 - Pause Screen ad button

        // Ads consent screen
        CheckboxPrivacyPolicy,      // 74 - Previously CheckboxCheckerGender
        CheckboxInterestBasedAds,
        ContinueConsent,

        // Animation End screem
        StartGameFromDaily,

        // Throw error
        ResetPlayerPrefs,
        ResetAchievements,
        ThrowException,
        SettingsThirdPartyLibraries,

        // ConnectGameSync
        ConnectGameSync,

        // ToS and privacy policy for ad settings
        TermsOfServiceButton,
        DataOptOutButton,

        // Adding 10.000 coins
        AddCoins,

        // More apps
        MoreApps,
        Ok, // From More apps
        Close, // From more apps
    }

    public enum SettingsState
    {
        NoState,            // Default, will never be set by code
        SettingsMenu,
        Credits,
        ThirdPartyLibraries,
        /// <summary>
        /// MaxSettingsState is a count sentinel; cycling past it wraps back to NoState.
        /// </summary>
        MaxSettingsState    // No nothing after this one, next code set will always be NoState!!!!!!!!!
    }
}
