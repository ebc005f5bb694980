// Stand-in for Unity's engine: Time, Debug, PlayerPrefs, Application, Screen, SystemInfo, KeyCode, exceptions.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => World.Time;
        public static float deltaTime => World.DeltaTime;

        public static float timeScale
        {
            get => World.TimeScale;
            set => World.TimeScale = Math.Max(0f, value);
        }
    }

    /// Every line goes to Engine.LogWritten; the host decides where to print it.
    public static class Debug
    {
        public static void Log(object message) => Engine.WriteLog(Text(message));
        public static void LogError(object message) => Engine.WriteLog("Error: " + Text(message));
        public static void LogException(Exception exception) => Engine.WriteLog("Exception: " + exception);

        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    /// Kept in memory (cleared by Engine.Reset).
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => s_Values[key] = value;

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => s_Values[key] = value ?? "";

        internal static void Clear() => s_Values.Clear();
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WebGLPlayer = 17,
        WP8Player = 18,
    }

    /// The game runs as its Android build.
    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isMobilePlatform => true;

        /// Nothing opens; the request is logged.
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        /// Nothing runs; the request is logged.
        public static void ExternalEval(string script) => Debug.Log("Application.ExternalEval: " + script);

        /// Whether the build list has the scene.
        public static bool CanStreamedLevelBeLoaded(string levelName) => Scenes.BuildList.Exists(s => s.name == levelName);

        /// Sends OnApplicationQuit, sets Engine.QuitRequested and raises Engine.Quitting.
        public static void Quit() => Engine.RequestQuit();
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, unlike Unity, which reports the real screen or window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        /// <summary>
        /// Setting these only stores the value; unlike Unity, the display mode and the device sleep
        /// setting do not change.
        /// </summary>
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        static string s_DeviceId;

        /// Stable for this machine and user.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId == null)
                {
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes("standin-device/" + Environment.MachineName + "/" + Environment.UserName));
                    s_DeviceId = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return s_DeviceId;
            }
        }

        /// <summary>
        /// Fixed strings, unlike Unity, which reports the real device model and operating system.
        /// </summary>
        public static string deviceModel => "StandIn Android Device";
        public static string operatingSystem => "Android OS 8.0.0 / API-26";
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
