// Stand-in for the Unity engine (UnityEngine): input fed by host, time, the application, saved
// preferences and the sign-in service (which never signs in here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        IPhonePlayer,
        Android,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    /// <summary>The mouse is what host feeds; this player has no touch screen.</summary>
    public static class Input
    {
        internal static bool down, held, up;

        public static Vector3 mousePosition { get; internal set; }

        public static int touchCount => 0;

        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static bool GetMouseButton(int button) => button == 0 && held;

        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }

        public static float deltaTime => 1f / Engine.FrameRate;
    }

    /// <summary>The desktop player.</summary>
    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) => Debug.Log("[OpenURL] " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString());
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame
    {
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>Kept in the file that host names (one "key=value" a line), read at start.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static string file;

        internal static void Load(string path)
        {
            file = path;
            values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path).Where(l => l.Contains('=')))
            {
                var at = line.LastIndexOf('=');
                values[line.Substring(0, at)] = int.Parse(line.Substring(at + 1));
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;

        public static void Save()
        {
            if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>The sign-in service: there is none here, so nobody is ever signed in.</summary>
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback) => callback(false);
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ShowLeaderboardUI() => Debug.Log("[Social] the leaderboard UI would show");
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>Only the namespace is used: RankingUtility imports it and calls nothing in it.</summary>
    static class GameCenterPlatform
    {
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Only the namespace is used: RetryButton imports it and calls nothing in it.</summary>
    static class Assert
    {
    }
}
