// Stand-in for part of the Unity engine: UnityEngine.SocialPlatforms, which the game only imports
// (one real type so the namespace exists).
namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { }
}
