/*
 * Enums for coin pool shapes, coin kinds, object categories and platform slope.
 */
namespace InfiniteRunner.InfiniteObjects
{
    public enum CoinPoolType { XShort, Small, Medium, Large, BonusEntry, BonusExit, ContainerUp, Ramp, HalfPipe, Jump, JumpUp, Drop, Left, Right }
    public enum CoinType { Primary, Secondary }
    /// <summary>
    /// Last equals 8, the count of categories before it.
    /// </summary>
    public enum ObjectType { Platform, Scene, Obstacle, Coin, PowerUp, Boost, WeaponCol, WeaponObj, Last }
    public enum PlatformSlope { None, Up, Down }
}
