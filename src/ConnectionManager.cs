/*
 * Handles player login, restoring cloud data and multiplayer matchmaking through
 * GameSparksManager. Login starts in AuthenticateDeviceAndSync, AuthenticateOverGameServiceAndSync
 * or MultiplayerButtonClicked. OnAuthentication_Initial and the non-switch path of
 * OnAuthentication_GameService both request account details. OnAccountDetails then writes server
 * currencies, purchases, achievements, stats and user id into local storage, unless the locally
 * stored last in-app purchase time is later than the server's. The prefs_gameServiceSync flag
 * chooses between device login and Google Play login, and it is set once an account is linked.
 * Match-found messages registered in Start lead to a real-time session.
 */
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using InfiniteRunner.Game;
using InfiniteRunner.Game.GUI;
using SIS;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using static GameSparksManager;

public class ConnectionManager : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so the most recently awakened ConnectionManager is the one other code reaches.
    /// </summary>
    public static ConnectionManager instance;
    /// <summary>
    /// Built from the latest MatchFoundMessage and handed to StartNewRTSession together with that
    /// message.
    /// </summary>
    private RTSessionInfo tempRTSessionInfo;

    public static event Action AccountDetailsSucceededEvent;
    void Awake()
    {
        instance = this;
        // Only logs the leaderboard name; high score messages cause no other local change here.
        NewHighScoreMessage.Listener += HighScoreMessageHandler;
    }

    

    /// <summary>
    /// Once prefs_gameServiceSync is true, startup logs in through Google Play instead of the
    /// device id, so the linked account's data is restored.
    /// </summary>
    public void AuthenticateDeviceAndSync()
    {

        if (PlayerPrefsX.GetBool("prefs_gameServiceSync", false))
        {

            GameSparksManager.Instance.API_Connect_GooglePlay(OnAuthentication_GameService, true, true);

        }
        else
        {
            GameSparksManager.Instance.DeviceAuthentication(OnAuthentication_Initial);
        }
    }

    public void AuthenticateOverGameServiceAndSync(bool automatic = true)
        {
            // The third argument is false here and true in AuthenticateDeviceAndSync; its meaning
            // lies inside API_Connect_GooglePlay.
            GameSparksManager.Instance.API_Connect_GooglePlay(OnAuthentication_GameService, automatic, false);       
    }


    private void HighScoreMessageHandler(NewHighScoreMessage _message)
    {
        
        Debug.Log("NEW HIGH SCORE \n " + _message.LeaderboardName);
    }

    public void MultiplayerButtonClicked()
    {
        // Without a token the device is authenticated first, and OnAuthentication_Multiplayer
        // starts matchmaking afterwards; with a token matchmaking starts straight away.
        if (GS.GSPlatform.AuthToken == string.Empty)
        {
            GameSparksManager.Instance.DeviceAuthentication(OnAuthentication_Multiplayer);
        }
        else
        {
            StartMultiplayerProcess();
        }
    }



    void Start()
    {
        // Plain assignment replaces any listener set earlier, while MatchFoundMessage below adds
        // one with +=.
        MatchNotFoundMessage.Listener = ((message) =>
        {
            print("NO MATCH FOUND: " + message);
        });

        MatchFoundMessage.Listener += OnMatchFound;
    }

    void OnRegistration(RegistrationResponse _resp)
    {
        print("OnRegistration");
    }

    /// <summary>
    /// This is call when a new device is first time being authenticated. This function
    /// then triggers the Account Details call.
    /// </summary>
    void OnAuthentication_Initial(AuthenticationResponse _resp)
    {
        print("OnAuthentication_Initial");
        
        GameSparksManager.Instance.API_Get_AccountDetailsRequest(OnAccountDetails);
    }

    public void UpdatePlayerData()
    {
        GameSparksManager.Instance.API_Get_AccountDetailsRequest(OnAccountDetails);

    }

    /// <summary>
    /// Raised with the server-side name, skipass amount and high score when a Google Play login
    /// switches to another account.
    /// </summary>
    public static event Action<RestorePlayerData<string, int, long> > GameServiceSyncSwitch;
    /// <summary>
    /// Called with false after a normal (non-switch) Google Play login; it is skipped when nobody
    /// subscribes.
    /// </summary>
    public static event Action<bool> GameServiceAuthenticationSucceded;

    public void OnAuthentication_GameService(AuthenticationResponse _resp, bool isSwitch = false, string displayName = "", int skipassAmount = 0, long highscore = 0 )
    {
        // Hides the persistent UI before either path continues.
        PersistentUI.instance.Hide();
        if (isSwitch)
        {
            RestorePlayerData<string, int, long> playerData = new RestorePlayerData<string, int, long>();
            playerData.displayName = displayName;
            playerData.skipassAmount = skipassAmount;
            playerData.highscore = highscore;

            GameServiceSyncSwitch(playerData);
        }
        else
        {
            // The first-time linking steps run only while the sync flag is still false, so they
            // happen once per link.
            if(!PlayerPrefsX.GetBool("prefs_gameServiceSync"))
            {
                // A different user id means the account belongs to someone else, so local
                // achievements, statistics and the last purchase time are dropped before the
                // server data is loaded.
                if(_resp.BaseData.GetString("userId") != PlayerPrefs.GetString("prefs_UserId"))
                {
                    AchievementManager.instance.ResetAchievementsLocally();
                    StatisticManager.instance.ResetStatisticsLocally();
                    // Removing this key clears the local time that OnAccountDetails compares with
                    // the server's purchase time.
                    PlayerPrefs.DeleteKey("prefs_LastIAPTime");
                }

                PlayerPrefsX.SetBool("prefs_gameServiceSync", true);
                PersistentUI.instance.ShowInfoPanel("Your account was successfully linked with Google Play");
            }

            // Account details are reloaded after every non-switch login, including later automatic
            // ones.
            GameSparksManager.Instance.API_Get_AccountDetailsRequest(OnAccountDetails);
            if (GameServiceAuthenticationSucceded != null)
                GameServiceAuthenticationSucceded(false);
        }
    }

    void OnAuthentication_Multiplayer(AuthenticationResponse _resp)
    {
        print("OnAuthentication_Multiplayer");

        StartMultiplayerProcess();
    }

    void StartMultiplayerProcess()
    {
        GameSparksManager.Instance.FindPlayers();
    }

    void OnAccountDetails(AccountDetailsResponse _resp)
    {
        AchievementManager aManager = AchievementManager.instance;
        DataManager dataMan = DataManager.instance;


        long? curSoftCurrency = _resp.Currency1;
        long? curPremiumCurrency = _resp.Currency2;
        long? databaseLastIAPTime = _resp.Currency6;

        GSData databaseVirtualGoods = _resp.VirtualGoods;


        DateTime dbIAPTime = DateTime.FromFileTimeUtc(databaseLastIAPTime.Value);
        // Both times are Windows file times in UTC, so they compare directly; if they are equal
        // the server copy still wins.
        DateTime lastIAPTime = DateTime.FromFileTimeUtc(PlayerPrefsX.GetLong("prefs_LastIAPTime"));


        if (DateTime.Compare(dbIAPTime, lastIAPTime) >= 0) //if the IAP on the database is older than the lastIAP Time -> offline wins! //Don't restore savegame if it got changed offline
        {
            Debug.Log("AccountDetails Response " + _resp.DisplayName + ": Online later");



            // The server's long values are cast to int before being stored as local funds.
            DBManager.SetFunds(Currencies.coins.ToString(), (int)curSoftCurrency);
            DBManager.SetFunds(Currencies.skipass.ToString(), (int)curPremiumCurrency);

            ShopBaseItems sbi = ShopManager.GetInstance().gameObject.GetComponent(typeof(ShopBaseItems)) as ShopBaseItems;

            // Each server virtual good missing locally is marked purchased once; goods already
            // owned are not touched again.
            foreach (KeyValuePair<string, object> entry in databaseVirtualGoods.BaseData)
            {
                if (!DBManager.isPurchased(entry.Key))
                {
                    DBManager.SetPurchase(entry.Key, 1);

                    PowerUpTypes powerUpType = InfiniteRunner.Player.PowerUpManager.KeyToPowerUp(entry.Key);


                    // A key that maps to a power-up upgrades it by one step and refreshes the shop
                    // items; a key that maps to None only records the purchase.
                    if (!powerUpType.ToString().Equals(PowerUpTypes.None.ToString()))
                    {
                        dataMan.UpgradePowerUp(powerUpType);
                        sbi.SetItemsWithUpgrades();
                    }
                }
            }

            if (_resp.BaseData.ContainsKey("achievements"))
            {
                List<String> databaseAchievements = _resp.Achievements;
                foreach (String ach in databaseAchievements)
                {
                    // Each server name must match an AchievementTitle member exactly, or
                    // Enum.Parse throws. The two false flags are passed to CompleteAchievement.
                    AchievementTitle lokalAch = (AchievementTitle)Enum.Parse(typeof(AchievementTitle), ach);
                    aManager.CompleteAchievement(lokalAch, false, false);
                }
            }
            if (_resp.BaseData.ContainsKey("scriptData") && _resp.ScriptData.ContainsKey("stats")) {
                GSData stats = _resp.ScriptData.GetGSData("stats");

                foreach (KeyValuePair<string, System.Object> entry in stats.BaseData)

                {
                    string dbStatData = (string)entry.Value;
                    // The first letter is upper-cased and a prefix added, so "highScore" becomes
                    // "stats_HighScore".
                    string key = "stats_" + char.ToUpperInvariant(entry.Key[0]) + entry.Key.Substring(1);
                    


                    // These three are stored as longs through PlayerPrefsX. TimePlayed is stored
                    // as a float, and every other stat as an int; values that fail to parse are
                    // skipped.
                    if (key.Equals("stats_HighScore")|| key.Equals("stats_LastScore") || key.Equals("stats_TotalTravelled"))
                    {
                        long localData;
                        if (long.TryParse(dbStatData, out localData))
                        {
                            PlayerPrefsX.SetLong(key, localData);
                        }
                    }
                    else if (key.Equals("stats_TimePlayed"))
                    {
                        float localData;
                        if (float.TryParse(dbStatData, out localData))
                        {
                            // A zero or negative play time from the server does not overwrite the
                            // local value.
                            if(localData > 0)
                                PlayerPrefs.SetFloat(key, localData);
                        }
                    }
                    else
                    {
                        int localData;
                        if (int.TryParse(dbStatData, out localData))
                        {
                            PlayerPrefs.SetInt(key, localData);
                        }
                    }
                }
            }

            if (_resp.BaseData.ContainsKey("userId"))
                PlayerPrefs.SetString("prefs_UserId", _resp.BaseData.GetString("userId"));
            if (_resp.BaseData.ContainsKey("displayName"))
                PlayerPrefs.SetString("prefs_PlayerUsername", _resp.BaseData.GetString("displayName"));


            AccountDetailsSucceededEvent();
        }
        else
        {
            Debug.Log("AccountDetails Response " + _resp.DisplayName + ": Offline later");
        }

        // A missing name or the default "Player" opens the name setter. Otherwise an empty local
        // name is filled from the server, and a different local name leads to a change-details
        // request.
        if (string.IsNullOrEmpty(_resp.DisplayName) || _resp.DisplayName == "Player")
        {
            CanvasLogicMainMenu.instance.ToggleNameSetter(true);
        }
        else if (string.IsNullOrEmpty(PlayerPrefs.GetString("prefs_PlayerUsername", null)))
        {
            PlayerPrefs.SetString("prefs_PlayerUsername", _resp.DisplayName);
            CanvasLogicMainMenu.instance.UpdateNames();
        }
        else if (_resp.DisplayName != PlayerPrefs.GetString("prefs_PlayerUsername", null))
        {
            GameSparksManager.Instance.API_ChangeUserDetailsRequest();
        }




    }



    void OnMatchFound(MatchFoundMessage _message)
    {
        // A match found after the player left the lobby is not joined.
        if (!_App.instance.multiplayerContent.activeSelf)
            return;
        // Kept in a field and also passed to StartNewRTSession below.
        tempRTSessionInfo = new RTSessionInfo(_message);

        StringBuilder sb = new StringBuilder();
        sb.AppendLine("Match Found...");
        sb.AppendLine("Host URL:" + _message.Host);
        sb.AppendLine("Port:" + _message.Port);
        sb.AppendLine("MatchId:" + _message.MatchId);
        sb.AppendLine("Players:" + _message.Participants.Count());
        sb.AppendLine("_________________");
        sb.AppendLine();

        foreach (var player in _message.Participants)
        {
            sb.AppendLine("Player:" + player.PeerId + " User Name:" + player.DisplayName);
        }

        // Only a log of the match's host, port, id and each participant's peer id and name.
        print(sb);

        GameSparksManager.Instance.StartNewRTSession(_message, tempRTSessionInfo);
    }

    
}
