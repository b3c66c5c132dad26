// Stand-in for the Unity engine: time, application, screen, input, the log, PlayerPrefs in a text file,
// coroutine instructions and WWW downloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Frames of 1/30 s scaled by timeScale, and fixed steps of 0.02 s of scaled time.</summary>
    public static class Time
    {
        internal const float FrameTime = 1 / 30f, FixedTime = 0.02f;
        internal static double now, fixedNow, real;
        internal static bool inFixed;

        public static float timeScale { get; set; } = 1;
        public static float time { get { return (float)now; } }
        public static float deltaTime { get { return inFixed ? FixedTime : FrameTime * timeScale; } }
        public static float realtimeSinceStartup { get { return (float)real; } }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        IPhonePlayer,
        Android,
    }

    public class AsyncOperation
    {
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = 30;

        /// <summary>A desktop player unless the host sets another.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static void LoadLevel(string name)
        {
            Player.LevelToLoad = name;
        }

        /// <summary>
        /// Loads as LoadLevel does; the operation returned has no members, unlike Unity's, which
        /// reports isDone and progress.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            LoadLevel(levelName);
            return new AsyncOperation();
        }

        public static void Quit()
        {
            Player.SendAll("OnApplicationQuit");
            PlayerPrefs.Save();
            Player.Quit = true;
        }

        public static void OpenURL(string url)
        {
            // Only logged; Unity opens the address in the device's browser.
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 800;
        public static int height { get; set; } = 480;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The host machine's name, where Unity gives an identifier derived from the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Player.Write(Convert.ToString(message));
        }
    }

    public enum KeyCode
    {
        None,
        Escape,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended,
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>The mouse is "Fire1"; the player sets what is pressed in each frame.</summary>
    public static class Input
    {
        internal static bool Held, Released;
        internal static KeyCode Key;
        internal static Touch[] Touches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return Touches.ToArray(); } }
        public static int touchCount { get { return Touches.Length; } }

        public static Touch GetTouch(int index) { return Touches[index]; }
        /// <summary>
        /// Every button name reads the same mouse state, where Unity looks the name up in its input
        /// settings.
        /// </summary>
        public static bool GetButton(string buttonName) { return Held; }
        public static bool GetButtonUp(string buttonName) { return Released; }
        public static bool GetKey(KeyCode key) { return key != KeyCode.None && key == Key; }
    }

    /// <summary>Kept in a plain text file, one key=value a line, written at each change.</summary>
    public static class PlayerPrefs
    {
        private static string _file = "PlayerPrefs.txt";
        private static Dictionary<string, int> _values;

        /// <summary>Host side: where the values are kept.</summary>
        public static string FileName
        {
            get { return _file; }
            set
            {
                _file = value;
                _values = null;
            }
        }

        private static Dictionary<string, int> Values
        {
            get
            {
                return _values ?? (_values = File.Exists(_file)
                    ? File.ReadAllLines(_file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                    : new Dictionary<string, int>());
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            File.WriteAllLines(_file, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    /// <summary>Downloads with HttpClient (which follows HTTP_PROXY) in the background.</summary>
    public class WWW
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<byte[]> _download;

        public WWW(string url)
        {
            _download = Task.Run(() => Client.GetByteArrayAsync(url));
        }

        /// <summary>The player waits for the download here, so a frame lasts until it ends.</summary>
        internal bool Finished
        {
            get
            {
                ((IAsyncResult)_download).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10));
                return _download.IsCompleted;
            }
        }

        private byte[] Bytes { get { return Finished && _download.Status == TaskStatus.RanToCompletion ? _download.Result : new byte[0]; } }

        /// <summary>The body, or "" when the download failed.</summary>
        public string text { get { return Encoding.UTF8.GetString(Bytes); } }

        /// <summary>A texture of the PNG's size; Unity's 8 x 8 placeholder for anything else.</summary>
        public Texture2D texture
        {
            get
            {
                var png = Bytes;
                // Only the signature letters and the big-endian width and height at bytes 16 and
                // 20 are read; no pixels are decoded, unlike Unity.
                var isPng = png.Length > 24 && png[1] == 'P' && png[2] == 'N' && png[3] == 'G';
                Func<int, int> number = i => png[i] << 24 | png[i + 1] << 16 | png[i + 2] << 8 | png[i + 3];
                return new Texture2D { name = "www", width = isPng ? number(16) : 8, height = isPng ? number(20) : 8 };
            }
        }
    }
}
