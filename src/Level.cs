/// <summary>
/// Lists level identifiers by ordinal; LevelChoice reuses two of these integer values.
/// </summary>
public enum Level
{
    LoadingScreen,
    MainScene,

    A_LoadingLanes_PRD,
    A_LoadingWorlds_PRD,

    B_LoadingLanes_DEV_DEBUG,
    B_LoadingWorlds_DEV_DEBUG,

    C_LoadingLanes_DEV_SECTION,
    C_LoadingWorlds_DEV_SECTION,
}
