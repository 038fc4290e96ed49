// Stand-in for part of the Unity engine: Application, SystemInfo, Debug and WWW.EscapeURL, answered from
// the Engine settings the host gives (an Android phone; nothing opens a browser).
using System;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get { return Engine.Version; } }
        public static NetworkReachability internetReachability { get { return Engine.Reachability; } }
        // -1 as in Unity when nothing sets it (the phone then runs at its default 30 fps).
        public static int targetFrameRate { get; } = -1;
        public static void OpenURL(string url) { Engine.OpenURL(url); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Engine.DeviceId; } }
        public static string deviceModel { get { return Engine.DeviceModel; } }
        public static string operatingSystem { get { return Engine.OperatingSystem; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(LogType.Log, Text(message)); }
        public static void LogWarning(object message) { Engine.Log(LogType.Warning, Text(message)); }
        public static void LogError(object message) { Engine.Log(LogType.Error, Text(message)); }
        public static void LogException(Exception exception) { Engine.Log(LogType.Exception, exception.ToString()); }
        static string Text(object o) { return o == null ? "Null" : o.ToString(); }
    }

    public sealed class WWW
    {
        // Form-style escaping as Unity's: unreserved characters stay, space becomes '+', the rest %xx of UTF-8.
        public static string EscapeURL(string s)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
                    sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(((int)b).ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
