/*
 * Enums for the character overlay's animator state and where it appears.
 */
namespace InfiniteRunner.Game.GUI.CharOverlay
{
    public enum AnimatorState { SHOP, CHEER }
    public enum CharOverlayLocation { GameOver, PlayerProfile, NewHighscore }
}
