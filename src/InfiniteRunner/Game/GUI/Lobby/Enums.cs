/*
 * Enums for a lobby slot's side and its player's matchmaking state.
 */
namespace InfiniteRunner.Game.GUI.Lobby
{
    public enum PlayerInLobby { left, main, right }
    public enum PlayerState { lookingForPlayer, waitingForPlayer, playerReady }
}
