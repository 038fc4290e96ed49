/*
 * Holds game-wide constants: movement and speed tuning values, number thresholds, tag, animator,
 * shop and notification keys, PlayerPrefs and statistic key names, debug switches, UI texts and
 * links, and layer indices. It also offers static helpers that format times and large numbers,
 * check the platform and connectivity, and open a prefilled support mail. Each prefs and stats key
 * string equals its constant name, and saved data stays readable only while those strings stay
 * unchanged. The layer fields are plain static fields computed from LayerMask.NameToLayer when the
 * class is first used.
 */
using System;
using UnityEngine;

public class _Cn
{
	public const float slideDuration = 0.75f;
	public const float slotDistance = 2.0f;
	public const float jumpNormalHeight = 2.4f;
	public const float jumpNormalMinSpeedDuration = 0.75f;
	public const float jumpNormalMaxSpeedDuration = 0.525f;

	public const float slow_obstacleFullInner = -20f;
	public const float slow_obstacleHalfInner = -10f;
	public const float slow_paintgunBullet = -7f;
	public const float slow_boostFloor = -4f;

	public const float fast_boostFloor = 9f;

	public const float fast_momentum = 1f;
	public const float momentumInterval = 10f;

	public const float extraReviveDistance = 15.0f;

	public const float fallAnimMinDist = 2.0f;

	/// <summary>
	/// Thresholds named by digit count; digits_5 is 10,000, the smallest five-digit number.
	/// BigNumberFormatted uses digits_5 as its default abbreviation threshold and digits_7 to
	/// switch from K to M.
	/// </summary>
	public const int digits_5 = 10000;
	public const int digits_6 = 100000;
	public const int digits_7 = 1000000;
	public const int digits_8 = 10000000;
	public const int digits_10 = 1000000000;

	public const float animStretchFactor = 0.8f;
	public const float platformStretchFactor = 0.4f;

	/// <summary>
	/// Keys passed to NotificationDisplayer.SetNotificationCount, as AchievementManager does with
	/// notification_daily.
	/// </summary>
	public const string notification_achievements = "ACHIEVEMENTS";
	public const string notification_daily = "DAILY";
	public const string notification_missions = "MISSIONS";

	public const string nameSnowFallMenu = "Snowfall_Menu";
	public const string nameSnowFallIngame = "Snowfall_Ingame";
	public const string nameWeatherFog = "Weather_Fog";

	/// <summary>
	/// These must match tags defined in the project's tag settings exactly, including case.
	/// </summary>
	public const string	tag_Player = "Player";
	public const string	tag_Grind = "Grind";
	public const string tag_GrindNoSnow = "GrindNoSnow";
	public const string tag_Halfpipe = "Halfpipe";
	public const string tag_CanJumpAlways = "CanJumpAlways";
	public const string tag_Bus = "Bus";
	public const string tag_Car = "Car";
	public const string tag_Lorry = "Lorry";
	public const string tag_Gondola = "Gondola";
	public const string tag_Tree = "Tree_Grind";
	public const string tag_Ramp = "Ramp";
	public const string tag_SnowGroomer = "SnowGroomer";
	public const string tag_ElectricBox = "ElectricBox";
	public const string tag_Pit = "Pit";
	public const string tag_River = "River";

	public const string anim_StartAccuracy	= "StartAccuracy";
	public const string anim_AnimSpeed = "AnimSpeed";

	public const string shop_Invincibility = "INVINCIBILITY";
	public const string shop_Doublecoin	= "DOUBLECOIN";
	public const string shop_Magnet = "MAGNET";
	public const string shop_Multiplier = "MULTIPLIER";
	
	public const string noInternetConnString = "Oops! It appears there is no internet connection";

	/// <summary>
	/// 14400 seconds is four hours.
	/// </summary>
	public const int rewardAdLimitSeconds = 14400;
	
	#region PlayerPrefsKeys

	/// <summary>
	/// Renaming any of these strings leaves values already saved on a device under the old key,
	/// where they are no longer read.
	/// </summary>
	public const string prefs_IsFirstTimePlayer = "prefs_IsFirstTimePlayer";
	public const string prefs_PlayerUsername = "prefs_PlayerUsername";
	public const string prefs_UserId = "prefs_UserId";
	public const string prefs_TutorialDone = "prefs_TutorialDone";
	public const string prefs_DeathDist = "prefs_DeathDist";
	public const string prefs_ActiveChar = "prefs_ActiveChar";
	public const string prefs_ActiveBoard = "prefs_ActiveBoard";
	public const string prefs_LastIAPTime = "prefs_LastIAPTime";

	public const string prefs_LastDayPlayed = "prefs_LastDayPlayed";
	public const string prefs_LastMonthPlayed = "prefs_LastMonthPlayed";

	/// <summary>
	/// AchievementManager keeps the daily-mission completion flag (as 1 or 0) and the mission's
	/// AchievementTitle value under these two keys.
	/// </summary>
	public const string prefs_IsTodaysMissionComplete = "prefs_IsTodaysMissionComplete";
	public const string prefs_TodaysMission = "prefs_TodaysMission";

	public const string prefs_LastTimeRewardedAdWatched = "prefs_LastTimeRewardedAdWatched";
	public const string prefs_WatchedRewardedVideoThisRun = "prefs_WatchedRewardedVideoThisRun";

	public const string prefs_playAudio_SFX = "prefs_playAudio_SFX";
	public const string prefs_playAudio_Music = "prefs_playAudio_Music";

	public const string prefs_acceptedPrivacyPolicy = "prefs_acceptedPrivacyPolicy";

	public const string prefs_interestBasedAds = "prefs_interestBasedAds";

	public const string prefs_gameServiceSync = "prefs_gameServiceSync";

	#endregion

	#region StatisticKeys

	public const string stats_PlayCount = "stats_PlayCount";
	public const string stats_FailCount = "stats_FailCount";
	public const string stats_CoinsCollected = "stats_CoinsCollected";
	public const string stats_SkiPassesCollected = "stats_SkiPassesCollected";
	public const string stats_TotalCoinsCollected = "stats_TotalCoinsCollected";
	public const string stats_TotalSkiPassesCollected = "stats_TotalSkiPassesCollected";
	public const string stats_TotalPowerupsCollected = "stats_TotalPowerupsCollected";
	public const string stats_HighScore = "stats_HighScore";
	public const string stats_LastScore = "stats_LastScore";
	public const string stats_TimePlayed = "stats_TimePlayed";
	public const string stats_TotalTravelled = "stats_TotalTravelled";
	public const string stats_DailyMissionsCompleted = "stats_DailyMissionsCompleted";
	public const string stats_TotalRewardAdWatched = "stats_TotalRewardAdWatched";

	public const string stats_Character_Joey = "stats_Character_Joey";
	public const string stats_Character_Amak = "stats_Character_Amak";
	public const string stats_Character_Anuk = "stats_Character_Anuk";
	public const string stats_Character_Luke = "stats_Character_Luke";
	public const string stats_Character_MissX = "stats_Character_MissX";
	public const string stats_Character_Shila = "stats_Character_Shila";
	public const string stats_Character_Dren = "stats_Character_Dren";
	public const string stats_Character_Yeti = "stats_Character_Yeti";

	#endregion

	#region Multiplayer
	public const int multiplayerTrackLength = 32;
	public const int MP_FinishLineIndex = 0;
	#endregion

	/// <summary>
	/// These two are static fields and can be toggled at runtime. The other switches are
	/// compile-time constants, so branches on them are fixed when the code is built.
	/// </summary>
	public static bool debug_useMinSpeed = false;
	public static bool debug_useMaxSpeed = false;
	public const bool debug_Ads = false;
	public const bool debugKeys = false;
	public const bool debug_resetAllPrefs = false;
	public const bool debug_resetAchievements = false;
	public const bool debug_socialGoogle = false;
	public const bool debug_AI = false;
	public const bool debug_Shop = false;
	public const bool debug_infiniteRevives = false;
	public const bool debug_multiplayer = false;
	public const bool debug_alwaysHighscore = false;
	public const bool debug_settings = false;
	public const bool debug_showLaneOnDeath = false;

	public const bool debug = false;

	#region HELPER FUNCTIONS

	/// <summary>
	/// Transforms time represented as float in seconds to a human readable time format; whether the seconds
	/// are included depends on the third parameter.
	/// </summary>
	/// <param name="t">Value in seconds</param>
	/// <param name="addLeadingZero">If true, a leading zero will be added if the value is below 10.</param>
	/// <param name="withSeconds">If false, the seconds are left out, otherwise they will be rendered, too.</param>
	/// <returns>The human readable string in format 'Xh Ym' (with seconds: 'Xh Ym Zs') </returns>
	public static string TransformFloatIntoTime(float t, bool addLeadingZero = false, bool withSeconds = false)
	{
		// Hours come from TotalHours, so they do not wrap at 24. Example: 90061 seconds gives "25h
		// 1m ", or "25h 1m 1s" with seconds. Without seconds the result keeps a trailing space
		// after the minutes.
		TimeSpan timeSpan = TimeSpan.FromSeconds (t);

		// The cast truncates fractional hours. The leading zero applies whenever total hours are
		// below 10. Example: 3725 seconds with addLeadingZero gives "01h 02m ".
		string textHours = string.Format(((timeSpan.TotalHours < 10) && addLeadingZero) ? "0{0}" : "{0}", (int)timeSpan.TotalHours);
		string textMins = string.Format(((timeSpan.Minutes < 10) && addLeadingZero) ? "0{0}" : "{0}", timeSpan.Minutes);
		string textSecs = string.Format(((timeSpan.Seconds < 10) && addLeadingZero) ? "0{0}" : "{0}", timeSpan.Seconds);

		return textHours + "h " + textMins + "m " + (withSeconds ? textSecs + "s" : string.Empty);
	}
	
	/// <summary>
	/// Below one million, or whenever enforceDecimal is set, numbers at or above maxNumber are
	/// shown in thousands with one decimal; 12345 gives "12.3 K". Smaller numbers get group
	/// separators; 9876 gives "9,876" under an English culture. From one million up, numbers at or
	/// above maxNumber are shown in millions rounded to three decimals; 2345678 gives "2.346 M".
	/// Separators and the decimal mark follow the current culture.
	/// </summary>
	public static string BigNumberFormatted(long number, int maxNumber = _Cn.digits_5, bool enforceDecimal = false)
	{
		if(enforceDecimal || number < _Cn.digits_7)
			return number >= maxNumber ? (number / 1000f).ToString("0.0") + " K" : FormatThousands(number);
			
		return number >= maxNumber ? Math.Round(number / 1000000f, 3) + " M" : FormatThousands(number);
	}

	private static string FormatThousands(long val)
	{
		// "n0" inserts the current culture's group separator and shows no decimals.
		return string.Format("{0:n0}", val);
	}

	#endregion

	#region PLATFORM CHECK

	public static bool IsEditor()
	{
		return Application.isEditor;
	}

	public static bool IsMobile()
	{
		// Only Android and iOS players count as mobile. Inside the editor this returns false
		// whatever the build target.
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	#endregion

	#region INTERNET CONNECTION CHECK

	public static bool IsConnectedToInternet(bool showGUI = true)
	{
		// Reachability only reports whether a network route exists, not whether a server answers.
		bool res = Application.internetReachability != NetworkReachability.NotReachable;
		if(!res && showGUI)
		{
			// The info panel appears only on failure and only when showGUI is true; the result is
			// returned either way.
			PersistentUI.instance.ShowInfoPanel(noInternetConnString);
		}

		return res;
	}


	#endregion

	#region SEND MAIL

	public static string[] startStrings = { "Go!", "Good luck!", "Enjoy the ride!", "Have fun!", "You rock!", "Welcome!", "You can do it", "Go fast!" };
	public static Color doubleScoreColor = new Color(.56f, .80f, 1);

	public static void SendMail()
	{
		//default mail for snow racer
		string subject = EscapeURLFunction(text_mail_support);
		// Subject and body are escaped separately, so the mailto query keeps its ? and &
		// separators. The body ends with the stored user id, app version, operating system and
		// device model.
		string body = EscapeURLFunction("Hi AldeVik," + "\n\n\n\n\n\n" + "-----" + 
			"\n\nUser identification: " + PlayerPrefs.GetString(prefs_UserId) + 
			"\nVersion: " + Application.version + "\nOperating system: " + SystemInfo.operatingSystem +
			"\nDevice: " + SystemInfo.deviceModel); 
		// Application.OpenURL passes the mailto link to the platform, which normally opens the
		// default mail client.
		Application.OpenURL("mailto:" + mail_support + "?subject=" + subject + "&body=" + body);
	}

	public static string EscapeURLFunction(string url)
	{
		return UnityEngine.WWW.EscapeURL (url).Replace ("+", "%20");
	}

	#endregion

	#region Layers

	/// <summary>
	/// NameToLayer returns -1 for a layer name that is not defined.
	/// </summary>
	public static int layer_Obstacle = LayerMask.NameToLayer("Obstacle");
	/// <summary>
	/// Converts the layer index into a bit mask for raycasts; for example, layer 9 gives 512.
	/// </summary>
	public static int layer_Obstacle_ForRaycast = 1 << layer_Obstacle;
	public static int layer_Platform = LayerMask.NameToLayer("Platform");
	public static int layer_Platform_ForRaycast = 1 << layer_Platform;
	/// <summary>
	/// The union of both masks, so a raycast with it hits objects on either layer.
	/// </summary>
	public static int layer_Platform_And_Obstacle_ForRaycast = layer_Platform_ForRaycast | layer_Obstacle_ForRaycast;
	public static int layer_ExtraLane = LayerMask.NameToLayer("ExtraLane");
	public static int layer_ExtraLane_ForRaycast = 1 << layer_ExtraLane;
	public static int layer_Player = LayerMask.NameToLayer("Player");
	public static int layer_3DGUI = LayerMask.NameToLayer("3DGUI");
	public static int layer_CoinMagnet = UnityEngine.LayerMask.NameToLayer("CoinMagnet");
	public static int layer_CoinExtraMagnet = UnityEngine.LayerMask.NameToLayer("CoinExtraMagnet");

	#endregion
	
	public static string text_consent_title = "Thank you for downloading";
	public static string text_consent_description = "To offer interest-based ads, meaning ads relevant to you, we need to collect data and share it with our partners, who may use different technologies. To see a list of these partners please read our privacy policy, which is linked at the bottom of this page. You can turn off interest-based ads in the settings at any time.";
	public static string text_consent_checkbox_privacyPolicy = "I certify that I'm over the age of sixteen and have read, understood and accepted AldeVik' privacy policy and terms of service.";
	public static string text_consent_checkbox_ads = "I agree to get free rewards and therefore that my personal data is collected and processed by Google AdMob.";
	public static string text_consent_learnMore = "Learn more in our";
	public static string text_consent_privacyPolicy = "Privacy Policy";
	public static string text_consent_termsOfService = "Terms of Service";
	public static string text_mail_support = "SnowRacer - Help & Support";
	public static string text_ios_connect = "CONNECT TO GAME CENTER";
	public static string text_ios_connected = "CONNECTED TO GAME CENTER";
	public static string description_ios_connect = "Synchronize and save your progress across multiple iOS devices.";
	public static string description_ios_connected = "All setup! You are synced with your iOS device.";
	public static string text_android_connect = "CONNECT TO GOOGLE PLAY";
	public static string text_android_connected = "CONNECTED TO GOOGLE PLAY";
	public static string description_android_connect = "Synchronize and save your progress across multiple Android devices.";
	public static string description_android_connected = "All setup! You are synced with your Android device.";
	public static string text_gameSync_gameCenter_popup = "Do you want to link your player with game center?";
	public static string text_gameSync_googlePlay_popup = "Do you want to link your player with google play?";
	public static string text_gameSync_restore_one_popup = "Do you want to restore player ";
	public static string text_gameSync_restore_two_popup = "?\n\nThis will cause the loss of your current game progress on this device.";
	public static string loader_text_store = "Connecting to Store...";
	public static string loader_text_account= "Linking your account...";
	public static string text_error_loader = "Something went wrong. Please try again later.";
	public static string link_privacyPolicy = "https://aldevik.example/games-privacy-policy/";
	public static string link_termsOfService = "https://aldevik.example/games-terms-of-service/";
	public static string link_ios_aldevik = "https://itunes.apple.com/de/developer/aldevik-gmbh/idDEVELOPER_ID";
	public static string link_android_aldevik = "https://play.google.com/store/apps/dev?id=DEVELOPER_ID";

	public static string mail_support = "support@aldevik.example";
}
