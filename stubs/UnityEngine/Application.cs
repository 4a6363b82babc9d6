// Stand-in for Unity's Application, SystemInfo, Handheld and Debug (the engine is not available here): an Android device, logs to Console.Out.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11 }

    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41 }

    public static partial class Application
    {
        /// <summary>
        /// Always Android, where Unity reports the platform it actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool runInBackground { get; set; }

        /// <summary>Set by the host; English by default.</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>
        /// This only logs the URL, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        public static void LoadLevel(string name) => SceneManager.LoadScene(name);
    }

    public static partial class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
    }

    public static partial class Handheld
    {
        /// <summary>
        /// Empty body, so nothing vibrates, unlike Unity's Handheld.Vibrate.
        /// </summary>
        public static void Vibrate() { }
    }

    public static partial class Debug
    {
        static void Write(string kind, object message)
        {
            Console.Out.WriteLine("[" + kind + "] " + (message ?? "Null"));
            Console.Out.Flush();
        }

        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Error", exception);
    }
}
