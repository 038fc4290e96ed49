/*
 * Wraps the GameSparks client SDK, Google Play Games sign-in and the GameSparks real-time session
 * for the game, as one scene-persistent singleton. Account, leaderboard, purchase, currency and
 * stats calls each send one request and either hand the response to a caller-supplied delegate or
 * just log the outcome. For multiplayer, FindPlayers fetches the player's skill and then requests
 * matchmaking; StartNewRTSession wires this object's handlers into the real-time component and
 * connects. Incoming packets are dispatched by opcode to GameManager and InfiniteObjectGenerator,
 * and the RPC_Send/Server_Send methods route outgoing packets through GameManager.SendRTData. The
 * flags everyoneSyncedClock and trackReceived are set by incoming packets, read through INetwork,
 * and cleared by Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using InfiniteRunner.InfiniteGenerator;
using InfiniteRunner.Player;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

using GameSparks.Core;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.RT;
using GameSparks.Api.Messages;

public class GameSparksManager : MonoBehaviour, INetwork
{
    /// <summary>
    /// Backing field for Instance, assigned in Awake. It stays null until Awake has run on some
    /// GameSparksManager.
    /// </summary>
    static GameSparksManager instance = null;
    
    /// <summary>
    /// Set only when a SyncedClock packet arrives and cleared only by Reset. IsEveryoneReady
    /// exposes it, and DisconnectCheck reads it to decide whether to abandon the match.
    /// </summary>
    bool everyoneSyncedClock = false;
    /// <summary>
    /// Set once a SendTrack packet has been fully read and handed to the track builder; cleared by
    /// Reset.
    /// </summary>
    bool trackReceived = false;
    /// <summary>
    /// True until the first successful Google Play sign-in has used GetServerAuthCode. Every later
    /// sign-in on this instance asks for another code instead.
    /// </summary>
    bool initialToken = true;
    /// <summary>
    /// Scratch buffer reused for every SendTrack packet, so a track payload is copied in chunks of
    /// at most 16384 bytes.
    /// </summary>
    byte[] streamBuffer = new byte[16384];

    /// <summary>
    /// Global accessor. Before Awake has run, it logs an error and returns null, so early callers
    /// must handle null.
    /// </summary>
    public static GameSparksManager Instance
    {
        get
        {
            if (instance != null) return instance;

            Debug.LogError("GSM| GameSparksManager Not Initialized...");
            return null;
        }

        private set { instance = value; }
    }

    /// <summary>
    /// The last GameSparksManager to wake becomes the instance. DontDestroyOnLoad keeps its
    /// GameObject, and with it the RT session and any pending callbacks, alive across scene loads.
    /// </summary>
    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    #region GameSparksRT
    /// <summary>
    /// Fetched in Start from the same GameObject. Every RT method, including the INetwork
    /// properties, dereferences it, so the component must exist and Start must have run first.
    /// </summary>
    GameSparksRTUnity gameSparksRTUnity;
    /// <summary>
    /// Stored by StartNewRTSession and handed back unchanged by GetSessionInfo; nothing in this
    /// class reads it otherwise.
    /// </summary>
    RTSessionInfo sessionInfo;
    bool isConnected = false;
    bool isAuthenticated = false;

    public GameSparksRTUnity GetRTSession()
    {
        return gameSparksRTUnity;
    }

    public RTSessionInfo GetSessionInfo()
    {
        return sessionInfo;
    }

    #region Authentication
    public delegate void RegCallback(RegistrationResponse _regResp);
    public delegate void AuthCallback(AuthenticationResponse _authResp);

    /// <summary>
    /// Wrapper for user authentication.
    /// </summary>
    public void AuthenticateUser(string _userName, string _password, RegCallback _regcallback, AuthCallback _authcallback)
    {
        // Registration is tried first, with the user name doubling as the display name. On success
        // only the registration callback runs. If registration fails and the response reports
        // NewPlayer as false, the same credentials are sent as an AuthenticationRequest, and on
        // success only the authentication callback runs. Any other failure is only logged, and
        // neither callback is invoked.
        new RegistrationRequest()
        .SetDisplayName(_userName)
        .SetUserName(_userName)
        .SetPassword(_password)
        .Send((regResp) => {
            if (!regResp.HasErrors)
            {
                Debug.Log("GSM| Registration Successful...");
                _regcallback(regResp);
            }
            else
            {
                // Only an explicit false reaches the authentication fallback. Any other NewPlayer
                // value takes the else branch and is treated as a plain registration error.
                if (regResp.NewPlayer == false)
                {
                    Debug.LogWarning("GSM| Existing User, Switching to Authentication");
                    new AuthenticationRequest()
                    .SetUserName(_userName)
                    .SetPassword(_password)
                    .Send((authResp) =>
                    {
                        if (!authResp.HasErrors)
                        {
                            Debug.Log("Authentication Successful...");
                            _authcallback(authResp);
                        }
                        else
                        {
                            Debug.LogWarning("GSM| Error Authenticating User \n" + authResp.Errors.JSON);
                        }
                    });
                }
                else
                {
                    Debug.LogWarning("GSM| Error Authenticating User \n" + regResp.Errors.JSON);
                }
            }
        });
    }

    /// <summary>
    /// Signs in with the device identity instead of credentials. The callback runs only on a
    /// response without errors; an error response is just logged.
    /// </summary>
    public void DeviceAuthentication(AuthCallback _authcallback)
    {
        try
        {
            new DeviceAuthenticationRequest()
            .Send((response) => {
                if (!response.HasErrors)
                {
                    _authcallback(response);
                }
                else
                {
                    Debug.LogWarning("GSM| Error Authenticating User \n" + response.Errors.JSON);
                }
            });
        }
        catch(Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }
    #endregion

    #region RealTime
    /// <summary>
    /// Caches the real-time component attached to this same GameObject. StartNewRTSession,
    /// EndRTSession and the INetwork members depend on this having happened.
    /// </summary>
    void Start()
    {
        gameSparksRTUnity = gameObject.GetComponent<GameSparksRTUnity>();
    }

    /// <summary>
    /// Two chained requests. First a SKILL_GET event asks the server for the player's skill in
    /// ScriptData. Only if a non-null skill comes back is a MatchmakingRequest for "test_game" sent
    /// with that skill. The matchmaking callback handles errors only; a found match is delivered as
    /// a MatchFoundMessage to StartNewRTSession, not to this callback.
    /// </summary>
    public void FindPlayers()
    {
        Debug.Log("GSM| Attempting Matchmaking...");

        // we send a request to get the player skill level
        new LogEventRequest().SetEventKey("SKILL_GET").Send((responseSkill) =>
        {
            if (!responseSkill.HasErrors)
            {
                // The skill arrives as a nullable long. A missing "skill" key gives null and stops
                // matchmaking, with an error logged below.
                long? skill = responseSkill.ScriptData.GetLong("skill");
                if (skill != null)
                {
                    Debug.Log("Skill: " + skill);

                    // we try a match
                    new MatchmakingRequest()
                    .SetMatchShortCode("test_game")
                    .SetSkill((long)skill)
                    .Send((responseMatch) =>
                    {
                        if (responseMatch.HasErrors)
                        {
                            Debug.LogError("GSM| MatchMaking Error \n" + responseMatch.Errors.JSON);
                        }

                    });
                }
                else
                {
                    Debug.LogError("GSM| MatchMaking Error: Returned Skill level is null.");
                }
            }
            else
            {
                Debug.LogError("GSM| MatchMaking Error \n" + responseSkill.Errors.JSON);
            }
        });
    }

    /// <summary>
    /// Requests pending matches for "test_game" and converts each GSData entry into a
    /// PendingMatchDetails purely for printing; nothing is returned or stored.
    /// </summary>
    void FindPendingMatches()
    {
        new FindPendingMatchesRequest()
                                .SetMatchShortCode("test_game")
                                .Send((response) => {
                                    if (!response.HasErrors)
                                    {
                                        Debug.LogWarning(response.JSONString);
                                        List<PendingMatchDetails> pendingMatches = new List<PendingMatchDetails>();

                                        // A response without a "pendingMatches" list is treated as
                                        // zero pending matches, so the print loop below simply
                                        // does nothing.
                                        if (response.BaseData.GetGSDataList("pendingMatches") != null)
                                        {
                                            foreach (GSData gsd in response.BaseData.GetGSDataList("pendingMatches"))
                                            {
                                                pendingMatches.Add(new PendingMatchDetails(gsd));
                                            }
                                        }

                                        foreach (PendingMatchDetails details in pendingMatches)
                                        {
                                            details.Print();
                                        }
                                    }
                                    else
                                    {
                                        // Only the NOT_IN_PROGRESS match error is reported. Every
                                        // other error in the response is ignored silently.
                                        if (response.Errors.GetString("match") == "NOT_IN_PROGRESS")
                                        {
                                            Debug.LogError("No Match Found...");
                                        }
                                    }
                                });
    }

    /// <summary>
    /// Stores the session info, registers this class's four handlers, and connects, in that order.
    /// Configure must come before Connect so the handlers are in place for the first connection and
    /// packet events. The watchdog coroutine then starts timing from this call.
    /// </summary>
    public void StartNewRTSession(MatchFoundMessage matchFoundMessage, RTSessionInfo _info)
    {
        Debug.Log("GSM| Creating New RT Session Instance...");

        sessionInfo = _info;

        gameSparksRTUnity.Configure(matchFoundMessage, OnPlayerConnectedToGame, OnPlayerDisconnected, OnRTReady, OnPacketReceived);
        gameSparksRTUnity.Connect();

        // Each call starts a new watchdog, so starting several sessions in a row leaves several
        // watchdogs pending.
        StartCoroutine(DisconnectCheck());
    }

    /// <summary>
    /// Watchdog for a session that connects but never finishes clock sync. Fifteen seconds after
    /// StartNewRTSession, if the session reports Ready but no SyncedClock packet has arrived,
    /// multiplayer is deactivated and matchmaking starts again. If the session is not Ready at that
    /// point, nothing happens.
    /// </summary>
    IEnumerator DisconnectCheck()
    {
        yield return new WaitForSeconds(15);

        // Reads whatever session is current after the wait, which is not necessarily the one that
        // started this coroutine.
        if (GetRTSession().Ready)
        {
            if (!everyoneSyncedClock)
            {
                InfiniteRunner.Game.GameManager.instance.DeactivateMultiplayer(false);
                FindPlayers();
            }
        }
    }

    /// <summary>
    /// Clears the per-match flags so that IsEveryoneReady and TrackReceived report false until the
    /// next match sends SyncedClock and SendTrack again. DisconnectCheck also relies on
    /// everyoneSyncedClock starting false.
    /// </summary>
    public void Reset()
    {
        trackReceived = false;
        everyoneSyncedClock = false;
    }

    /// <summary>
    /// Closes the real-time connection. It does not call Reset, so the per-match flags keep their
    /// values.
    /// </summary>
    public void EndRTSession()
    {
        gameSparksRTUnity.Disconnect();
        Debug.LogWarning("GSM| RT Session DISCONNECTED...");
    }

    // to be delegated
    void OnPlayerConnectedToGame(int _peerId)
    {
        Debug.Log("GSM| Player " + _peerId + " Connected");
    }

    /// <summary>
    /// Forwards the peer id of a departed player to GameManager so it can handle the opponent
    /// leaving.
    /// </summary>
    void OnPlayerDisconnected(int _peerId)
    {
        Debug.Log("GSM| Player " + _peerId + " Disconnected");
        InfiniteRunner.Game.GameManager.instance.GSM_OnOpponentDisconnected(_peerId);
    }

    /// <summary>
    /// Only the ready transition is logged; a false value is ignored here.
    /// </summary>
    void OnRTReady(bool _isReady)
    {
        if (_isReady)
        {
            Debug.LogWarning("GSM| RT Session Connected...");
        }
    }

    #region INetwork interface
    /// <summary>
    /// Reports online only while the RT session is Ready, so it is false both before connecting and
    /// after the session drops.
    /// </summary>
    bool INetwork.IsOnline
    {
        get { return GetRTSession().Ready; }
    }
    bool INetwork.IsManager
    {
        // When offline, this player counts as the manager, so single-player code can run
        // manager-only logic. When online, only peer 1 is the manager: for example, PeerId 1 gives
        // true and PeerId 2 gives false.
        get { return GetRTSession().Ready ? GetRTSession().PeerId == 1 : true; }
    }
    bool INetwork.IsEveryoneReady
    {
        get { return everyoneSyncedClock; }
    }
    bool INetwork.TrackReceived
    {
        get { return trackReceived; }
    }

    int INetwork.MyID
    {
        // An unassigned peer id is reported as 1, which matches IsManager's offline default. A
        // session with PeerId 3 reports 3.
        get { return GetRTSession().PeerId == null ? 1 : (int)GetRTSession().PeerId; }
    }
    #endregion

    /// <summary>
    /// Dispatches every incoming packet by opcode. The numeric field indexes read in each case
    /// match those set by the corresponding RPC_Send method, for example float 1 and float 2 for
    /// Player_Move. The .Value reads throw if a field is absent, so a sender must set every field
    /// its case reads. Opcodes without a case, such as SendCollidables and DeactivateCollidable,
    /// are ignored.
    /// </summary>
    void OnPacketReceived(RTPacket _packet)
    {
        // The opcode is cast straight to RPC_ACTION, so both ends must agree on the enum's numeric
        // values.
        switch ((RPC_ACTION)_packet.OpCode)
        {
            case RPC_ACTION.Player_Move:
                   // Packet fields 1 and 2 mirror the targetOffset and unscaledOffset arguments of
                   // RPC_Send_PlayerMove. The sender's peer id tells GameManager which player
                   // moved.
                   InfiniteRunner.Game.GameManager.instance.RPC_Receive_PlayerMove(
                        _packet.Sender,
                        _packet.Data.GetFloat(1).Value,
                        _packet.Data.GetFloat(2).Value
                   );
                break;

            case RPC_ACTION.Player_ChangeSlots:
                    // Int 1 is cast back to SlotPosition. Int 2 is the smooth flag that
                    // RPC_Send_PlayerChangeSlots encodes as 1 or 0.
                    InfiniteRunner.Game.GameManager.instance.RPC_Receive_PlayerSlot(
                        _packet.Sender,
                        (InfiniteRunner.Player.SlotPosition)_packet.Data.GetInt(1).Value,
                        _packet.Data.GetInt(2).Value
                    );
                break;

            case RPC_ACTION.Player_Jump:
                    InfiniteRunner.Game.GameManager.instance.RPC_Receive_PlayerJump(
                        _packet.Sender,
                        _packet.Data.GetFloat(1).Value,
                        _packet.Data.GetFloat(2).Value
                    );
                break;


            case RPC_ACTION.Player_Duck:
                InfiniteRunner.Game.GameManager.instance.RPC_Receive_PlayerDuck(_packet.Sender);
                break;

            case RPC_ACTION.Player_StartAccuracy:
                    InfiniteRunner.Game.GameManager.instance.RPC_Receive_StartAccuracy(
                        _packet.Sender,
                        _packet.Data.GetFloat(1).Value
                    );
                break;

            case RPC_ACTION.Weapon_Paintgun:
                InfiniteRunner.Game.GameManager.instance.RPC_Receive_WeaponPaintgun(_packet.Sender);
                break;

            case RPC_ACTION.WeaponSpeedUp:
                InfiniteRunner.Game.GameManager.instance.RPC_Receive_WeaponSpeedUp(_packet.Sender);
                break;

            case RPC_ACTION.CrossedFinishLine:
                    InfiniteRunner.Game.GameManager.instance.RPC_Receive_CrossedFinishLine(
                        _packet.Sender,
                        _packet.Data.GetFloat(1).Value
                    );
                break;

            // The track arrives as a raw stream rather than indexed fields. It is read to the end
            // in buffer-sized chunks; a 40000-byte track, for example, is copied as 16384, 16384
            // and 7232 bytes. The whole byte array is then converted into an int array for the
            // track builder.
            case RPC_ACTION.SendTrack:
                using (MemoryStream ms = new MemoryStream())
                {
                    int read;
                    while ((read = _packet.Stream.Read(streamBuffer, 0, streamBuffer.Length)) > 0)
                    {
                        ms.Write(streamBuffer, 0, read);
                    }

                    InfiniteObjectGenerator.instance.RPC_Receive_BuildTrack(
                        MathHelper.GetIntArrayFromByteArray(ms.ToArray())
                    );
                }


                // Set only after the track has been handed to the generator, so TrackReceived
                // never reports true before the track is built.
                trackReceived = true;
                Debug.Log("GSM| Building track...");
                break;

            case RPC_ACTION.RemoveObstacle:
                    InfiniteObjectGenerator.instance.RPC_Receive_RemoveObstacle(
                        _packet.Data.GetInt(1).Value,
                        _packet.Data.GetInt(2).Value
                    );
                break;

            case RPC_ACTION.OnPlayerConnect:
                InfiniteRunner.Game.GameManager.instance.GSM_OnPlayerConnected(_packet.Data.GetInt(1).Value, _packet.Data.GetInt(2).Value, _packet.Data.GetInt(3).Value);
                break;

            // Replies with this player's selected character and board as ints, using the reliable
            // send to peer 0.
            case RPC_ACTION.MatchReady: // server exclusive
                
                MonoBehaviour.print("MatchReady");
                Server_Send_OnPlayerConnected(
                    (int)InfiniteRunner.Game.Characters.instance.SelectedCharacter,
                    (int)InfiniteRunner.Game.Boards.instance.SelectedBoard
                    );
                
                break;

            // Starts the game through the same entry point as a menu start.
            case RPC_ACTION.MatchStart: // client exclusive
                
                MonoBehaviour.print("START GAME");
                InfiniteRunner.Game.GameManager.instance.StartGame(InfiniteRunner.Game.GameStartFrom.Menu);

                break;

            // Passes long fields 1 and 2 to GameManager to compute the clock offset used at game
            // start.
            case RPC_ACTION.SyncClock:
                Debug.Log("SyncClock Packet received");
                
                InfiniteRunner.Game.GameManager.instance.CalculateTimeDelta_StartOfGame(
                    _packet.Data.GetLong(1).Value,
                    _packet.Data.GetLong(2).Value
                );
                break;

            // Marks clock sync complete for everyone; this satisfies DisconnectCheck and
            // IsEveryoneReady.
            case RPC_ACTION.SyncedClock:
                Debug.Log("EveryoneReady Packet received");
                everyoneSyncedClock = true;
                break;

            case RPC_ACTION.Test:
                Debug.Log("999: " + _packet.Data.GetString(1));
                break;
        }
    }

    // =================================================================
    // RPC executions
    // =================================================================
    // GENERIC: (peer to peer)
    public void RPC_Send_PlayerMove(float targetOffset, float unscaledOffset)
    {
        // The pooled RTData is disposed when the using block ends, so it must not be held after
        // SendRTData returns. The same pattern repeats in the senders below.
        using (RTData sendRTData = RTData.Get())
        {
            sendRTData.SetFloat(1, targetOffset);
            sendRTData.SetFloat(2, unscaledOffset);

            // Moves are sent unreliable and sequenced: a lost update is not resent, and a late one
            // is discarded instead of overwriting a newer position.
            InfiniteRunner.Game.GameManager.instance.SendRTData(
                (int)RPC_ACTION.Player_Move,
                GameSparksRT.DeliveryIntent.UNRELIABLE_SEQUENCED,
                sendRTData
            );
        }
    }

    // GENERIC: (peer to peer)
    public void RPC_Send_PlayerChangeSlots(int targetSlot, bool smooth)
    {
        using (RTData sendRTData = RTData.Get())
        {
            sendRTData.SetInt(1, targetSlot);
            // The bool travels as an int, 1 for true and 0 for false, because the receiver reads
            // int field 2.
            sendRTData.SetInt(2, smooth == true ? 1 : 0);

            InfiniteRunner.Game.GameManager.instance.SendRTData(
                (int)RPC_ACTION.Player_ChangeSlots,
                GameSparksRT.DeliveryIntent.UNRELIABLE_SEQUENCED,
                sendRTData);
        }
    }

    // GENERIC: (peer to peer)
    public void RPC_Send_PlayerJump(float jumpStartY, float jumpStrength)
    {
        using (RTData sendRTData = RTData.Get())
        {
            sendRTData.SetFloat(1, jumpStartY);
            sendRTData.SetFloat(2, jumpStrength);

            // A dropped jump is not resent. The receiver gets the start height and strength so it
            // can replay the jump from these values.
            InfiniteRunner.Game.GameManager.instance.SendRTData(
                (int)RPC_ACTION.Player_Jump,
                GameSparksRT.DeliveryIntent.UNRELIABLE,
                sendRTData);
        }
    }

    // GENERIC: (peer to peer)
    public void RPC_Send_PlayerDuck()
    {
        // Carries no data fields; the opcode and the sender's peer id are all the receiver uses.
        InfiniteRunner.Game.GameManager.instance.SendRTData((int)RPC_ACTION.Player_Duck, GameSparksRT.DeliveryIntent.UNRELIABLE);
    }

    // GENERIC: (peer to peer)
    public void RPC_Send_PlayerStartAccuracy(float accuracy)
    {
        using (RTData sendRTData = RTData.Get())
        {
            sendRTData.SetFloat(1, accuracy);
            InfiniteRunner.Game.GameManager.instance.SendRTData((int)RPC_ACTION.Player_StartAccuracy, GameSparksRT.DeliveryIntent.UNRELIABLE, sendRTData);
        }
    }

    // GENERIC: (peer to peer)
    public void RPC_Send_WeaponPaintgun()
    {
        InfiniteRunner.Game.GameManager.instance.SendRTData((int)RPC_ACTION.Weapon_Paintgun, GameSparksRT.DeliveryIntent.UNRELIABLE);
    }

    // GENERIC: (peer to peer)
    public void RPC_Send_WeaponSpeedUp()
    {
        InfiniteRunner.Game.GameManager.instance.SendRTData((int)RPC_ACTION.WeaponSpeedUp, GameSparksRT.DeliveryIntent.UNRELIABLE);
    }

    public void RPC_Send_CrossedFinishLine(float finalTime)
    {
        using (RTData sendRTData = RTData.Get())
        {
            sendRTData.SetFloat(1, finalTime);
            // Sent reliably because the finish time decides the race result on the other side.
            InfiniteRunner.Game.GameManager.instance.SendRTData((int)RPC_ACTION.CrossedFinishLine, GameSparksRT.DeliveryIntent.RELIABLE, sendRTData);
        }
    }

    public void RPC_Send_Track(byte[] trackArray)
    {
        using (RTData sendRTData = RTData.Get())
        {
            // The byte array is sent as a raw segment, which the receiver reads through
            // _packet.Stream. The RTData taken from the pool is not filled.
            InfiniteRunner.Game.GameManager.instance.SendRTData((int)RPC_ACTION.SendTrack, GameSparksRT.DeliveryIntent.RELIABLE, new ArraySegment<byte>(trackArray));
        }
    }

    public void RPC_Send_RemoveObstacle(int platformIndex, int obstacleIndex)
    {
        using (RTData sendRTData = RTData.Get())
        {
            sendRTData.SetInt(1, platformIndex);
            sendRTData.SetInt(2, obstacleIndex);
            // Field 1 is the platform index and field 2 the obstacle index, read in that order by
            // RPC_Receive_RemoveObstacle.
            InfiniteRunner.Game.GameManager.instance.SendRTData((int)RPC_ACTION.RemoveObstacle, GameSparksRT.DeliveryIntent.UNRELIABLE, sendRTData);
        }
    }

    public void RPC_Send_Collidables(byte[] collArray)
    {
        using (RTData sendRTData = RTData.Get())
        {
            // Sent reliably as raw bytes like the track. OnPacketReceived has no case for this
            // opcode.
            InfiniteRunner.Game.GameManager.instance.SendRTData((int)RPC_ACTION.SendCollidables, GameSparksRT.DeliveryIntent.RELIABLE, new ArraySegment<byte>(collArray));
        }
    }
    public void RPC_Send_DeactivateCollidable(int collIndex)
    {
        using (RTData sendRTData = RTData.Get())
        {
            // Field 1 holds the collidable index. OnPacketReceived has no case for
            // DeactivateCollidable.
            sendRTData.SetInt(1, collIndex);
            InfiniteRunner.Game.GameManager.instance.SendRTData((int)RPC_ACTION.DeactivateCollidable, GameSparksRT.DeliveryIntent.UNRELIABLE, sendRTData);
        }
    }

    #endregion
    #endregion

    #region GameSparks Services

    #region Common Services

    /// <summary>
    ///  Returns true if the GameSparks API is connected.
    /// </summary>
    /// <returns></returns>
    public bool IsConnected()
    {
        return GS.Available;
    }

    /// <summary>
    /// Returns true if the GameSparks API is Authenticated.
    /// </summary>
    /// <returns></returns>
    public bool IsAuthenticated()
    {
        return GS.Authenticated;
    }

    #endregion

    #region VirtualGoods
    public void API_Get_VirtualGoodsList()
    {
        // Lists enabled virtual goods with no tag filter and only logs each good's name, short
        // code and JSON; nothing is returned.
        new ListVirtualGoodsRequest()
        .SetIncludeDisabled(false)
        .SetTags(null)
        .Send((response) => {
            if (!response.HasErrors)
            {
                Debug.Log("SUCCESS: Got VirtualGoodsList Response");
                GSEnumerable<ListVirtualGoodsResponse._VirtualGood> virtualGoods = response.VirtualGoods;
                foreach (ListVirtualGoodsResponse._VirtualGood item in virtualGoods)
                {
                    Debug.Log("Virtual Good - Name: " + item.Name);
                    Debug.Log("Virtual Good - Shortcode: " + item.ShortCode);
                    Debug.Log("Virtual Good - JSON: " + item.JSONString);
                }
            }
            else
            {
                Debug.Log("FAILURE: No VirtualGoodsList Response");
            }
        });

    }
    #endregion

    #region AccountDetails
    public delegate void AccCallback(AccountDetailsResponse _accResp);
    /// <summary>
    /// Hands the successful response to the caller's callback. On error it only logs, and the
    /// callback is never called.
    /// </summary>
    public void API_Get_AccountDetailsRequest(AccCallback _accCallback)
    {
        new AccountDetailsRequest().Send((response) => {
            if (!response.HasErrors)
            {
                _accCallback(response);
            }
            else
            {
                Debug.LogWarning("FAILURE: No AccountDetails Response");
                Debug.LogWarning("ERROR: " + response.Errors.JSON);
            }
        });
    }

    public void API_ChangeUserDetailsRequest()
    {
        // Pushes the locally stored username as the display name, falling back to "Player" if the
        // preference is unset.
        new ChangeUserDetailsRequest()
        .SetDisplayName(PlayerPrefs.GetString("prefs_PlayerUsername", "Player"))
        .Send((response) => {
            if (!response.HasErrors)
            {
                print("ChangeUserDetailsRequest success");
            }
            else
            {
                Debug.LogWarning("FAILURE: ChangeUserDetailsRequest");
                Debug.LogWarning("ERROR: " + response.Errors.JSON);
            }
        });
    }
    #endregion

    #region Leaderboard
    public delegate void Top100Callback(LeaderboardDataResponse _resp);
    public delegate void AroundMeCallback(AroundMeLeaderboardResponse _resp);

    public void API_Get_LeaderboardOnlyMeRequest()
    {
        // Fetches this player's own entry on the main leaderboard and only logs the JSON.
        LeaderboardsEntriesRequest request = new LeaderboardsEntriesRequest().SetLeaderboards(new List<string> { "SR_Leaderboard_Main" });

        request.Send((response) => {
            if (!response.HasErrors)
            {
                Debug.Log(response.JSONString);
            }
            else
            {
                Debug.LogWarning("Error Retrieving Leaderboard Data...");
                Debug.LogWarning("ERROR: " + response.Errors.JSON);
            }
        });
    }

    public void API_Get_LeaderboardAroundMeRequest(AroundMeCallback callback)
    {
        // Asks for one entry around the player plus the first 100 of the main leaderboard, so a
        // single response can fill both views.
        new AroundMeLeaderboardRequest()
        .SetLeaderboardShortCode("SR_Leaderboard_Main")
        .SetEntryCount(1)
        .SetIncludeFirst(100)
        .Send((response) => {
                if (!response.HasErrors)
                {
                    Debug.Log("Found AroundMe Leaderboard Data...");
                    callback(response);
                }
                else
                {
                    // On failure, falls back to the top-100 request and routes its result to
                    // LeaderboardGUI's Top100Callback instead of the callback passed in here.
                    Debug.LogWarning("Error Retrieving Leaderboard Data...");
                    Debug.LogWarning("ERROR: " + response.Errors.JSON);

                    // failed the get my position on leaderboard, get from top100 instead!
                    API_Get_LeaderboardTop100Request(InfiniteRunner.Game.GUI.LeaderboardGUI.instance.Top100Callback);
                }
            });
    }

    public void API_Get_LeaderboardTop100Request(Top100Callback callback)
    {
        // Requests the first 100 entries of the main leaderboard. The callback runs only when
        // there are no errors.
        new LeaderboardDataRequest()
        .SetLeaderboardShortCode("SR_Leaderboard_Main")
        .SetEntryCount(100)
        .Send((response) => {
            if (!response.HasErrors)
            {
                Debug.Log("Found Leaderboard Data...");
                callback(response);
            }
            else
            {
                Debug.LogWarning("Error Retrieving Leaderboard Data...");
                Debug.LogWarning("ERROR: " + response.Errors.JSON);
            }
        });
    }
    #endregion

    #region VirtualGoods & Currency

    /// <summary>
    /// Buys one unit of the good with the given currency type. On success it also records a
    /// server-side update time through API_Set_UpdateTime.
    /// </summary>
    public void API_Buy_Good(string id, int currency)
    {
        // Records the local time of the attempt before sending, so the timestamp is written even
        // if the purchase later fails. It is stored as a UTC file time, in 100-nanosecond ticks
        // since 1601.
        PlayerPrefsX.SetLong("prefs_LastIAPTime", System.DateTime.Now.ToFileTimeUtc());
        new BuyVirtualGoodsRequest()
        .SetShortCode(id)
        .SetCurrencyType(currency)
        .SetQuantity(1)
        .SetDurable(true)
        .Send((response) => {
            if (!response.HasErrors)
            {
                Debug.Log("Virtual Goods Bought Successfully...");
                // force today's job too
                API_Set_UpdateTime();
            }
            else
            {
                Debug.LogWarning("Error Buying Virtual Goods...");
                Debug.LogWarning("ERROR: " + response.Errors.JSON);
            }

        });
    }

    /// <summary>
    /// Updates currency through a server event rather than a purchase. The event key encodes both
    /// direction and currency; for example add=true with currencyIndex 2 sends "ADD_CURR_2", and
    /// add=false with 0 sends "REM_CURR_0". QUANTITY carries the amount.
    /// </summary>
    public void API_Update_Currency(bool add, int currencyIndex, int quantity)
    {
        PlayerPrefsX.SetLong("prefs_LastIAPTime", System.DateTime.Now.ToFileTimeUtc());
        new LogEventRequest()
        .SetEventKey((add ? "ADD_CURR_" : "REM_CURR_") + currencyIndex)
        .SetEventAttribute("QUANTITY", quantity)
        .SetDurable(true)
        .Send((response) => {
            if (!response.HasErrors)
            {
                Debug.Log("Currency updated Successfully...");
                // set date for today's job
                API_Set_UpdateTime();
            }
            else
            {
                Debug.LogWarning("Error updating Currency...");
                Debug.LogWarning("ERROR: " + response.Errors.JSON);
            }

        });
    }

    #endregion

    #region Stats & Achievements

    /// <summary>
    /// Submits the score through the SUBMIT_SCORE event. The local timestamp is written before the
    /// request, whatever its outcome.
    /// </summary>
    public void API_Set_Highscore(long score)
    {
        PlayerPrefsX.SetLong("prefs_LastIAPTime", System.DateTime.Now.ToFileTimeUtc());
        new LogEventRequest()
            .SetEventKey("SUBMIT_SCORE")
            .SetEventAttribute("SCORE", score)
            .SetDurable(true)
            .Send((response) => {
            if (!response.HasErrors)
            {
                Debug.Log("Update highscore successfully...");
            }
            else
            {
                Debug.LogWarning("Error setting highscore...");
                Debug.LogWarning("ERROR: " + response.Errors.JSON);
            }
        });
    }

    /// <summary>
    /// Sends the whole stats object as a single "stats" attribute of the SET_STATS event.
    /// </summary>
    public void API_Set_Stats(GSRequestData statsGSRD)
    {
        PlayerPrefsX.SetLong("prefs_LastIAPTime", System.DateTime.Now.ToFileTimeUtc());
        new LogEventRequest()
            .SetEventKey("SET_STATS")
            .SetEventAttribute("stats", statsGSRD)
            .SetDurable(true)
            .Send((response) => {
                if (!response.HasErrors)
                {
                    Debug.Log("Update stats successfully...");
                }
                else
                {
                    Debug.LogWarning("Error setting stats...");
                    Debug.LogWarning("ERROR: " + response.Errors.JSON);
                }
            });
    }

    /// <summary>
    /// The achievement is sent by its enum name, so the server-side handling must accept exactly
    /// these names.
    /// </summary>
    public void API_Set_Achievement(InfiniteRunner.Game.AchievementTitle achievementTitle)
    {
        PlayerPrefsX.SetLong("prefs_LastIAPTime", System.DateTime.Now.ToFileTimeUtc());
        new LogEventRequest()
        .SetEventKey("AWARD_ACHIEVEMENT")
        .SetEventAttribute("ENUM_TITLE", achievementTitle.ToString())
        .SetDurable(true)
        .Send((response) =>
        {
            if (!response.HasErrors)
            {
                Debug.Log("Update achievements successfully...");
            }
            else
            {
                Debug.LogWarning("Error setting achievements...");
                Debug.LogWarning("ERROR: " + response.Errors.JSON);
            }
        });
    }


    /// <summary>
    /// Sends the current time as a UTC file time. Unlike the other events here it is not marked
    /// durable, and it is called automatically after successful purchases and currency updates.
    /// </summary>
    public void API_Set_UpdateTime()
    {
        new LogEventRequest()
        .SetEventKey("SET_UPDATE_TIME")
        .SetEventAttribute("TIME", DateTime.Now.ToFileTimeUtc())
        .Send((response) =>
        {
            if(!response.HasErrors)
            {
                Debug.Log("Update time set successfully...");
            }
            else
            {
                Debug.LogWarning("Error setting time...");
                Debug.LogWarning("ERROR: " + response.Errors.JSON);
            }
        });
    }

    /// <summary>
    /// Shows an info panel only on success; failures are just logged.
    /// </summary>
    public void API_Reset_Achievements()
    {
        new LogEventRequest()
        .SetEventKey("RESET_ACHIEVEMENTS")
        .Send((response) => {
            if (!response.HasErrors)
            {
                Debug.Log("Reset achievements successfully...");
                PersistentUI.instance.ShowInfoPanel("Reset achievements successfully...");
            }
            else
            {
                Debug.LogWarning("Error resetting achievements...");
                Debug.LogWarning("ERROR: " + response.Errors.JSON);
            }
        });
    }
    #endregion

    #region GOOGLE PLAY/GAME SERVICE AUTH
    /// <summary>
    /// Besides the response, passes whether this was an account switch and, for a switch, the other
    /// account's display name, ski passes and high score. Each of these defaults to empty or zero
    /// when absent.
    /// </summary>
    public delegate void GameServiceAuthCallback(AuthenticationResponse _authResp, bool isSwitch = false, string displayName = "", int amountSkipass = 0, long highscore = 0);

    /// <summary>
    /// Shows a loader unless silent, configures Play Games to request an ID token, activates the
    /// platform, then obtains an auth code. The code is exchanged with GameSparks in
    /// ConnectGooglePlayWithGameSparks, which invokes the callback. If Play Games sign-in fails, no
    /// callback is made.
    /// </summary>
    public void API_Connect_GooglePlay(GameServiceAuthCallback _authcallback, bool automatic = true, bool silent = false)
    {
        if (!silent)
            PersistentUI.instance.ShowInfoLoader(_Cn.loader_text_account, 30);

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().RequestServerAuthCode(false).RequestIdToken().Build();
        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.Activate();

        // isAuthenticated is read here to choose between signing in first and going straight to
        // fetching an auth code.
        if (!isAuthenticated)
            PlayGamesPlatform.Instance.Authenticate((bool success) => {
                GetGooglePlayAuthCode(success, _authcallback, automatic);
            });
        else
            GetGooglePlayAuthCode(true, _authcallback, automatic);
    }

    /// <summary>
    /// A failed sign-in ends here silently. On success, the first call on this instance reads the
    /// current server auth code and later calls ask for another, so each exchange gets its own
    /// code.
    /// </summary>
    void GetGooglePlayAuthCode(bool success, GameServiceAuthCallback _authcallback, bool automatic = true)
    {
        if (success)
        {
            if (initialToken)
            {
                string authCode = PlayGamesPlatform.Instance.GetServerAuthCode();
                initialToken = false;
                ConnectGooglePlayWithGameSparks(authCode, _authcallback, automatic);
            }
            else
            {
                // The code comes back through this callback, so the connect request is sent from
                // inside it rather than right after this call.
                PlayGamesPlatform.Instance.GetAnotherServerAuthCode(true, (string code) => {
                    ConnectGooglePlayWithGameSparks(code, _authcallback, automatic);
                });
            }
        }
    }

    /// <summary>
    /// Exchanges the Google auth code for a GameSparks session, sending the stored username as the
    /// display name. The automatic flag picks the switching mode; the response is treated as usable
    /// either when it has no errors or when its only reason is an account switch.
    /// </summary>
    void ConnectGooglePlayWithGameSparks(string authCode, GameServiceAuthCallback _authcallback, bool automatic = true)
    {
        GooglePlayConnectRequest request = new GooglePlayConnectRequest()
            .SetCode(authCode)
            .SetRedirectUri("http://www.gamesparks.com/oauth2callback")
            .SetDisplayName(PlayerPrefs.GetString("prefs_PlayerUsername"));

        // In automatic mode the SDK may switch to an existing account linked to this Google
        // account. Otherwise it returns an errorOnSwitch error, so the caller can decide after
        // seeing the summary.
        if (automatic == true)
        {
            request.SetSwitchIfPossible(true);
        }
        else
        {
            request.SetErrorOnSwitch(true);
        }

        request.Send((response) => {
            // True only when the response has errors and errorOnSwitch equals ACCOUNT_SWITCH; any
            // other error leads to the failure branch.
            bool isAccountSwitch = response.HasErrors && response.Errors.ContainsKey("errorOnSwitch") == true ? response.Errors.GetString("errorOnSwitch").Equals("ACCOUNT_SWITCH") : false;

            if (isAccountSwitch || !response.HasErrors)
            {
                string switchDisplayName = string.Empty;
                int switchAmountSkipass = 0;
                long switchHighscore = 0;

                // Each value is read only if its key is present, so a partial summary leaves the
                // remaining defaults in place.
                if (response.BaseData.ContainsKey("switchSummary"))
                {
                        if (response.SwitchSummary.BaseData.ContainsKey("displayName"))
                        {
                            switchDisplayName = response.SwitchSummary.DisplayName;
                        }

                        if (response.SwitchSummary.BaseData.ContainsKey("scriptData") == true && response.SwitchSummary.ScriptData.ContainsKey("stats") == true)
                        {
                            GSData statsGSDATA = response.SwitchSummary.ScriptData.GetGSData("stats");

                            if(statsGSDATA.BaseData.ContainsKey("totalSkiPassesCollected") == true)
                            {
                                // The stat values are parsed from their string form; for example a
                                // stored 37 becomes 37 ski passes.
                                switchAmountSkipass = int.Parse(statsGSDATA.BaseData["totalSkiPassesCollected"].ToString());
                            }

                            if (statsGSDATA.BaseData.ContainsKey("highScore") == true)
                            {
                                switchHighscore = int.Parse(statsGSDATA.BaseData["highScore"].ToString());
                            }
                        }
                    
                }

                // The callback also runs for an account switch, even though the response has
                // errors, so the caller must check isSwitch before treating it as a normal login.
                _authcallback(response, isAccountSwitch, switchDisplayName, switchAmountSkipass, switchHighscore);

            }
            else
            {
                Debug.LogWarning("Failed authentication via Play Connect");
                Debug.LogWarning("ERROR: " + response.Errors.JSON);
            }
        });
    }
    #endregion

    #region Multiplayer Handling

    /// <summary>
    /// Sends this player's model and board indexes reliably, addressed to peer 0 instead of all
    /// players.
    /// </summary>
    public void Server_Send_OnPlayerConnected(int modelIndex, int boardIndex)
    {
        using (RTData sendRTData = RTData.Get())
        {
            sendRTData.SetInt(1, modelIndex);
            sendRTData.SetInt(2, boardIndex);

            InfiniteRunner.Game.GameManager.instance.SendRTData(
                (int)RPC_ACTION.OnPlayerConnect,
                GameSparksRT.DeliveryIntent.RELIABLE,
                sendRTData,
                new int[] { 0 });
        }

    }

    /// <summary>
    /// No payload, sent reliably to peer 0.
    /// </summary>
    public void SERVER_Send_MatchStart()
    {
        InfiniteRunner.Game.GameManager.instance.SendRTData((int)RPC_ACTION.MatchStart, GameSparksRT.DeliveryIntent.RELIABLE, null, new int[] { 0 });
    }

    /// <summary>
    /// Sends the current UTC time as milliseconds since the Unix epoch in long field 1. For
    /// example, 1970-01-01 00:00:01 UTC would be sent as 1000.
    /// </summary>
    public void SERVER_Send_SyncClock()
    {
        using (RTData sendRTData = RTData.Get())
        {
            sendRTData.SetLong(1, (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds);
            InfiniteRunner.Game.GameManager.instance.SendRTData((int)RPC_ACTION.SyncClock, GameSparksRT.DeliveryIntent.RELIABLE, sendRTData, new int[] { 0 });
        }
    }

    /// <summary>
    /// No payload, sent reliably to peer 0. The arrival of this opcode is what sets
    /// everyoneSyncedClock on a receiving client.
    /// </summary>
    public void SERVER_Send_SyncedClock()
    {
        InfiniteRunner.Game.GameManager.instance.SendRTData((int)RPC_ACTION.SyncedClock, GameSparksRT.DeliveryIntent.RELIABLE, null, new int[] { 0 });
    }

    #endregion

    #endregion
}
