// Stand-in for part of the Unity engine: UnityEngine.Analytics (the switch the consent screen sets; nothing is sent).
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
    }
}
