namespace InfiniteRunner.Game
{
    /// <summary>
    /// The "category" of each entry in Resources/achievements.json, by name. The achievements
    /// screen lists the first three under their own headers; Test is never listed.
    /// </summary>
    public enum AchievementCategory {
        Trick,
        Challenge,
        Collector,
        Test
    };
}
