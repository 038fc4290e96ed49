/*
 * Declares the network and backend interface the game calls. Properties report whether the game is
 * online, whether this client is the manager, whether everyone is ready, whether the track has
 * arrived, and the local id. Each RPC_Send method sends one player or world action with matching
 * arguments, such as offsets, jump values, a finish time, or track and collidable byte arrays. The
 * GameSparks region covers connection and authentication checks, leaderboard, currency, highscore,
 * achievement and stats requests, Google Play login, and server messages for connection, match
 * start and clock sync.
 */
using GameSparks.Core;
using InfiniteRunner.Game;
using UnityEngine;

public interface INetwork
{
    bool IsOnline { get; }
    bool IsManager { get; }
    bool IsEveryoneReady { get; }
    bool TrackReceived { get; }
    int MyID { get; }

    void RPC_Send_PlayerMove(float targetOffset, float unscaledOffset);
    void RPC_Send_PlayerChangeSlots(int targetSlot, bool smooth);
    void RPC_Send_PlayerJump(float jumpStartY, float jumpStrength);
    void RPC_Send_PlayerDuck();
    void RPC_Send_PlayerStartAccuracy(float accuracy);
    void RPC_Send_WeaponPaintgun();
    void RPC_Send_WeaponSpeedUp();
    void RPC_Send_CrossedFinishLine(float finalTime);
    void RPC_Send_Track(byte[] trackArray);
    void RPC_Send_RemoveObstacle(int platformIndex, int obstacleIndex);
    void RPC_Send_Collidables(byte[] collArray);
    void RPC_Send_DeactivateCollidable(int collIndex);
    void Reset();
    void EndRTSession();

    #region GameSparks
    bool IsConnected();
    bool IsAuthenticated();

    void API_Get_LeaderboardOnlyMeRequest();
    void API_Get_LeaderboardAroundMeRequest(GameSparksManager.AroundMeCallback callback);
    void API_Get_LeaderboardTop100Request(GameSparksManager.Top100Callback callback);
    void API_Buy_Good(string id, int currency);
    void API_Update_Currency(bool add, int currencyIndex, int quantity);
    void API_Set_Highscore(long score);
    void API_Set_Achievement(AchievementTitle achievementTitle);
    void API_Set_Stats(GSRequestData statsGSRD);
    void API_Reset_Achievements();
    /// <summary>
    /// When callers omit them, automatic defaults to true and silent defaults to false.
    /// </summary>
    void API_Connect_GooglePlay(GameSparksManager.GameServiceAuthCallback _authcallback, bool automatic = true, bool silent = false);

    void Server_Send_OnPlayerConnected(int modelIndex, int boardIndex);
    void SERVER_Send_MatchStart();
    void SERVER_Send_SyncClock();
    void SERVER_Send_SyncedClock();
    #endregion
}
