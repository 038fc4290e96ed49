/// <summary>
/// Offers two levels whose values equal the matching Level members, so casts between the two enums
/// agree.
/// </summary>
public enum LevelChoice
{
    A_LoadingLanes_PRD = (int)Level.A_LoadingLanes_PRD,
    B_LoadingLanes_DEV_DEBUG = (int)Level.B_LoadingLanes_DEV_DEBUG,
}
