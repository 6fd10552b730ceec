// Stand-in for Unity's UnityEngine.Debug: each log call prints one line through UnityEngine.Host.log.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Host.log(Text(message)); }
        public static void LogWarning(object message) { Host.log("Warning: " + Text(message)); }
        public static void LogError(object message) { Host.log("Error: " + Text(message)); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
