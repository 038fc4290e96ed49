/*
 * Names each achievement as a typed enum value. No values are given, so members number from zero
 * upward in the order listed, and inserting a member shifts every later value.
 */
namespace InfiniteRunner.Game
{
    public enum AchievementTitle {
        Switcheroo,
        PipeToPipe,
        DecisionTroubles,
        IWasRightAllAlong,
        RampToRamp,
        RampDropAndBack,
        RampDropToGrind,
        QuickFingers,
        HonkHonk,
        FastAndFurious,
        MiningIsFun,
        MiningIsExhausting,
        JustAMinorIncident,
        SoManyProblems,
        JustALittleScratch,
        BreakThemAll,
        ForOurLogs,
        StayInTrack,
        Leprechaun,
        GottaCatchThemAll,
        Angelic,
        DoubleDimes,
        DoubleUp,
        MoneyMagnet,
        Magnetic,
        AintNobodyGotTimeForThat,
        WhoNeedsPowerUpsAnyway,
        WhoNeedsCoinsAnyway,
        ImNotEvenMad,
        LuckyMe,
        HowLongCanThisGoOn,
        Globetrotter,
        GrindMaster,
        Hangtime,
        PennyPincher,
        WeAdmitItsAHardGame,
        CoinsCoinsCoins,
        Powerups,
        ILoveTheSlope,
        EarlyBird,
        IReallyLikeThisGame,
        Test
    };
}
