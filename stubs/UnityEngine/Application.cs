// Plain stand-in for the Unity engine (not Unity's code): Application, Debug, Time and SystemInfo.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { WindowsPlayer, LinuxPlayer }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool isFocused => StandInPlayer.Focused;
        /// <summary>Three folders below the working directory, like a player's data folder.</summary>
        public static string dataPath => Path.Combine(Environment.CurrentDirectory, "Player", "Energy Island", "Energy Island_Data");
        /// <summary>
        /// Fixed to LinuxPlayer here, whereas Unity reports the running platform, so checks for
        /// WindowsPlayer always fail in this stub.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "0.4.1";

        public static void Quit() => StandInPlayer.Quit(0);
        public static void Quit(int exitCode) => StandInPlayer.Quit(exitCode);

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null) return;
            try { handlers(condition, stackTrace, type); }
            catch (Exception e) { Console.Error.WriteLine(e); }
        }

        internal static void ResetState() { logMessageReceived = null; targetFrameRate = -1; runInBackground = false; }
    }

    public static class Debug
    {
        public static void Log(object message) { string text = Text(message); Console.Out.WriteLine(text); Application.Report(text, "", LogType.Log); }
        public static void LogWarning(object message) { string text = Text(message); Console.Error.WriteLine("Warning: " + text); Application.Report(text, "", LogType.Warning); }
        public static void LogError(object message) { string text = Text(message); Console.Error.WriteLine("Error: " + text); Application.Report(text, "", LogType.Error); }
        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    /// <summary>Each frame lasts 1/targetFrameRate seconds (1/60 when unset).</summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            // Unity measures each frame's real duration and scales deltaTime by Time.timeScale;
            // here the step is fixed and deltaTime always equals unscaledDeltaTime.
            float dt = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;
            deltaTime = unscaledDeltaTime = dt;
            time += dt; unscaledTime += dt; frameCount++;
        }
        internal static void ResetState() { deltaTime = unscaledDeltaTime = time = unscaledTime = 0; frameCount = 0; }
    }

    public static class SystemInfo
    {
        public static string graphicsDeviceName => "Null Device";
    }
}
