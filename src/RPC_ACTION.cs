using UnityEngine;

/// <summary>
/// These numbers identify messages, so all peers must agree on them. Movement uses 1-4, actions
/// 5-12, session 100-102, clock 110-111.
/// </summary>
public enum RPC_ACTION
{
    // MOVEMENT
    Player_Move = 1,                // float targetOffset, float unscaledOffset
    Player_ChangeSlots = 2,         // int targetSlot, bool smooth
    Player_Jump = 3,                // float jumpStartY, float jumpStrength
    Player_Duck = 4,

    // ACTIONS
    Player_StartAccuracy = 5,       // float accuracy
    Weapon_Paintgun = 6,
    WeaponSpeedUp = 7,
    CrossedFinishLine = 8,          // float finalTime
    DeactivateCollidable = 9,       // int collIndex

    SendTrack = 10,                 // byte[] track
    RemoveObstacle = 11,            // int platformIndex, int obstacleIndex
    SendCollidables = 12,           // byte[] collArray

    OnPlayerConnect = 100,
    MatchReady = 101,               // NONE
    MatchStart = 102,               // NONE

    SyncClock = 110,
    SyncedClock = 111,

    Test = 999

}
