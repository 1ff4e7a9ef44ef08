// Stand-in for the Unity engine: time, input, logging, application, saved preferences and device info.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        internal static float time;

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            unscaledDeltaTime = dt;
            // realtimeSinceStartup moves only by the steps the host takes, unlike Unity, where it
            // follows the wall clock whatever the frame rate.
            realtimeSinceStartup += dt;
            time += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = realtimeSinceStartup = time = 0f;
            frameCount = 0;
        }
    }

    public static class Input
    {
        static bool held, down, up;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get; internal set; }

        /// <summary>
        /// Only button 0 is ever reported; any other button reads false here, while Unity reports
        /// the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

        internal static void Advance(Vector2 position, bool nowHeld)
        {
            mousePosition = position;
            down = nowHeld && !held;
            up = !nowHeld && held;
            held = nowHeld;
        }

        internal static void Reset()
        {
            held = down = up = false;
            mousePosition = Vector3.zero;
            touchCount = 0;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return Host.IsDebugBuild; } }

        static void Write(string kind, object message)
        {
            string line = kind + ": " + (message ?? "Null");
            Host.Log.Add(line);
            if (Host.EchoLog) Console.WriteLine(line);
        }

        public static void Log(object message) { Write("Log", message); }
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }

        // Lines are drawn in the editor's scene view only; there is none here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Application
    {
        public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }

        // The folder that holds the game's Resources folder.
        public static string dataPath { get { return System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Host.ResourcesFolder).TrimEnd('/', '\\')); } }

        public static NetworkReachability internetReachability
        {
            get
            {
                // Any available network is reported as a local area network, so this never gives
                // ReachableViaCarrierDataNetwork as Unity can on a mobile connection.
                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
                    ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            }
        }
    }

    // Kept in memory for the life of the process.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetInt(string key, int value) { values[key] = value; }
        internal static void DeleteAll() { values.Clear(); }
    }

    public static class SystemInfo
    {
        static string id;

        // A hash of the machine's name: the same on every run on this machine.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id == null)
                {
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
                    id = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return id;
            }
        }
    }
}
