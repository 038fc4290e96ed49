/*
 * Signed lane offsets from center, and a callback taking an ActivePowerup.
 */
using UnityEngine;

namespace InfiniteRunner.Player
{
    public enum SlotPosition
    {
        LeftOutside = -2,
        Left = -1,
        Center = 0,
        Right = 1,
        RightOutside = 2
    }

    public delegate void Callback(ActivePowerup pow);
}
