// Stand-in for Unity's Time, Debug, Application, Screen, QualitySettings, PlayerPrefs and Input.
// Time is simulated at 60 frames a second; the device values are plain fixed values; PlayerPrefs
// are kept in a file; Input is what the host or a test sets before a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Time moves only when the host calls BeginFrame, by exactly 1/60 s scaled by timeScale, so
    /// realtimeSinceStartup counts simulated frames instead of reading a clock as Unity does;
    /// fixedDeltaTime is fixed at 1/60 and cannot be set, unlike Unity's writable one that starts
    /// at 0.02 s.
    /// </summary>
    public static class Time
    {
        const float FrameSeconds = 1f / 60f;
        static float scale = 1;
        static float scaledTime;
        static float fixedTime;
        static float frameDelta;
        internal static bool inFixedStep;

        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get { return FrameSeconds; } }
        public static float realtimeSinceStartup { get; private set; }
        public static float unscaledTime { get { return realtimeSinceStartup; } }
        public static float deltaTime { get { return inFixedStep ? FrameSeconds : frameDelta; } }
        public static float time { get { return inFixedStep ? fixedTime : scaledTime; } }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        internal static void BeginFrame()
        {
            frameCount++;
            realtimeSinceStartup += FrameSeconds;
            frameDelta = FrameSeconds * scale;
            scaledTime += frameDelta;
        }

        internal static void EndFixedStep()
        {
            fixedTime += FrameSeconds;
            inFixedStep = false;
        }

        internal static void Reset()
        {
            frameCount = 0;
            realtimeSinceStartup = 0;
            scaledTime = 0;
            fixedTime = 0;
            frameDelta = 0;
            scale = 1;
            inFixedStep = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
            // Besides printing, records the text in Engine.errors, which Unity's LogError does not
            // do.
            Engine.errors.Add(message + string.Empty);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
            Engine.errors.Add(exception.ToString());
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        tvOS = 31
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string version { get { return "1.0"; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Stored only: Time always steps 1/60 s whatever is set here, where Unity would aim for
        /// this rate, and it starts at 0, not Unity's -1.
        /// </summary>
        public static int targetFrameRate { get; set; }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        // Addresses the game asked to open, newest last.
        public static List<string> openedURLs = new List<string>();

        public static void Quit()
        {
            // Only sets Engine.quitRequested and returns, whereas Unity's Quit shuts the player
            // down.
            Engine.quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
        }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class QualitySettings
    {
        static int level;

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = index;
        }
    }

    public struct LayerMask
    {
        static List<string> names = new List<string>();

        // Layers are numbered in the order their names are first asked for, after Unity's eight
        // built-in ones.
        public static int NameToLayer(string layerName)
        {
            // Unlike Unity, which gives -1 for a name it does not define, every name gets a layer
            // here, and there is no cap at 31: after 24 new names fill layers 8 to 31, the 25th
            // gets 32.
            if (!names.Contains(layerName))
            {
                names.Add(layerName);
            }
            return 8 + names.IndexOf(layerName);
        }
    }

    // Kept in a JSON file: $PLAYERPREFS_FILE, else playerprefs.json in the user's data folder.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string filePath;

        public static string path
        {
            get
            {
                if (filePath == null)
                {
                    filePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                    if (string.IsNullOrEmpty(filePath))
                    {
                        filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game", "playerprefs.json");
                    }
                }
                return filePath;
            }
            set
            {
                filePath = value;
                values = null;
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                        {
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            {
                                string kind = p.Value[0].GetString();
                                JsonElement v = p.Value[1];
                                values[p.Name] = kind == "int" ? v.GetInt32() : kind == "float" ? (object)v.GetSingle() : v.GetString();
                            }
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        /// <summary>
        /// Prefs reach the file only through this call, whereas Unity also writes them when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            Dictionary<string, object[]> data = new Dictionary<string, object[]>();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                data[pair.Key] = new object[] { pair.Value is int ? "int" : pair.Value is float ? "float" : "string", pair.Value };
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, JsonSerializer.Serialize(data));
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Input as the host or a test sets it: keys held or pressed for one frame, a click, touches and
    // the names of the joysticks plugged in. Positions use Unity's screen space (origin bottom left).
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> previous = new HashSet<KeyCode>();
        static HashSet<KeyCode> taps = new HashSet<KeyCode>();
        static List<Touch> touches = new List<Touch>();
        static string[] joysticks = new string[0];
        static bool mouseHeld;
        internal static bool clicked;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return touches.Count; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !previous.Contains(key); }
        /// <summary>
        /// Only button 0 is modelled here, so buttons 1 and 2, which Unity reports as right and
        /// middle, always give false.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && (mouseHeld || clicked); }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }

        // Stand-in only: what the host or a test feeds in before a frame.
        public static void PressKey(KeyCode key)
        {
            held.Add(key);
            taps.Add(key);
        }

        public static void HoldKey(KeyCode key)
        {
            held.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            held.Remove(key);
        }

        public static void Click(Vector2 position)
        {
            mousePosition = position;
            clicked = true;
        }

        public static void SetMouse(Vector2 position, bool pressed)
        {
            mousePosition = position;
            mouseHeld = pressed;
        }

        public static void SetTouches(params Touch[] current)
        {
            touches = new List<Touch>(current);
        }

        public static void SetJoystickNames(params string[] names)
        {
            joysticks = names;
        }

        internal static void EndFrame()
        {
            previous = new HashSet<KeyCode>(held);
            foreach (KeyCode k in taps)
            {
                held.Remove(k);
            }
            taps.Clear();
            clicked = false;
        }

        internal static void Reset()
        {
            held.Clear();
            previous.Clear();
            taps.Clear();
            touches.Clear();
            joysticks = new string[0];
            mouseHeld = false;
            clicked = false;
            mousePosition = Vector3.zero;
        }
    }
}

// Imported by the game, which loads no scenes; an empty namespace does not reach another
// assembly, so it holds one internal marker type.
namespace UnityEngine.SceneManagement
{
    internal static class NamespaceMarker
    {
    }
}
