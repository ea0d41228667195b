// Stand-in for the Unity engine (UnityEngine): Application (values the host sets through EngineHost), Time (from the
// frame loop) and Debug (written to the console with a prefix and raised on EngineHost.LogMessage).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        public static int targetFrameRate { get; set; }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }

        // The stand-in phone is an Android phone (its Android bridge answers).
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return EngineHost.SystemLanguage; }
        }

        public static string version
        {
            get { return EngineHost.Version; }
        }

        public static void OpenURL(string url)
        {
            // Only logs the address in this stub; Unity opens it in the device's browser.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            // Nothing exits here: Unity's Quit ends the player, while this only sends
            // OnApplicationQuit once and sets EngineHost.QuitRequested, which stops RunRealTime.
            Debug.Log("Application.Quit");
            EngineHost.SendApplicationQuit();
        }
    }

    public static class Time
    {
        public static float time
        {
            get { return (float)EngineHost.s_Time; }
        }

        public static float deltaTime
        {
            get { return EngineHost.s_Delta; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(EngineHost.s_Time - EngineHost.s_LevelStart); }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception);
        }

        static void Write(string kind, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine("[" + kind + "] " + text);
            EngineHost.RaiseLog(kind, text);
        }
    }
}
