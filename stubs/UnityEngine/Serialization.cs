// Stand-in for part of the Unity engine: UnityEngine.Serialization, which the game only imports
// (one real type so the namespace exists).
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}
