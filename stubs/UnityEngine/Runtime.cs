// Stand-in for Unity's Time, Screen, Application, Debug, Input, Random and Mathf, written from
// the callers in src/ and not from Unity's source.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>
        /// The fullscreen argument is ignored and the size changes at once, whereas Unity also
        /// switches full-screen mode and applies the change when the frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static bool isPlaying { get; internal set; }

        /// <summary>
        /// The Assets folder beside the running program.
        /// </summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        public static event Action quitting;

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Only raises quitting and the program keeps running, whereas in a Unity player Quit ends
        /// the application.
        /// </summary>
        public static void Quit()
        {
            quitting?.Invoke();
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message, Object context = null) => Write(message, LogType.Log);

        public static void LogWarning(object message, Object context = null) => Write(message, LogType.Warning);

        public static void LogError(object message, Object context = null) => Write(message, LogType.Error);

        public static void LogAssertion(object message, Object context = null) => Write(message, LogType.Assert);

        public static void LogException(Exception exception, Object context = null)
        {
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);
        }

        /// <summary>
        /// Records one drawing and ignores duration and depthTest, whereas Unity keeps the line on
        /// screen for the duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
        {
            EngineHost.Drawn.Add(new Drawing { Kind = "DebugLine", From = start, To = end, Color = color });
        }

        private static void Write(object message, LogType type, string stackTrace = "")
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine("[" + type + "] " + text);
            Application.Log(text, stackTrace ?? "", type);
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    /// <summary>
    /// Keys and mouse buttons as the host pressed them; a frame sees what was held when it began.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _current = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _up = new HashSet<KeyCode>();

        internal static void BeginFrame()
        {
            _down = new HashSet<KeyCode>(Held.Except(_current));
            _up = new HashSet<KeyCode>(_current.Except(Held));
            _current = new HashSet<KeyCode>(Held);
        }

        public static bool GetKey(KeyCode key) => _current.Contains(key);

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        /// <summary>
        /// Reseeds System.Random, so a given seed yields a different sequence from the one Unity
        /// yields for the same seed.
        /// </summary>
        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        public static float value => (float)_random.NextDouble();

        /// <summary>
        /// NextDouble is always below 1, so unlike Unity the maximum itself is never returned:
        /// Range(0f, 10f) gives at most just under 10.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : _random.Next(minInclusive, maxExclusive);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float InverseLerp(float a, float b, float value) => a == b ? 0f : Clamp01((value - a) / (b - a));

        /// <summary>
        /// Gradient noise on the integer grid, smoothly blended, mapped to 0..1.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            // Values differ from Unity's noise. At whole-number coordinates u and v are 0, so only
            // the corner gradient at offset (0, 0) counts; it is 0, so the result is exactly 0.5.
            int xi = FloorToInt(x), yi = FloorToInt(y);
            float xf = x - xi, yf = y - yi;
            float u = xf * xf * xf * (xf * (xf * 6 - 15) + 10);
            float v = yf * yf * yf * (yf * (yf * 6 - 15) + 10);
            float bottom = Blend(Gradient(xi, yi, xf, yf), Gradient(xi + 1, yi, xf - 1, yf), u);
            float top = Blend(Gradient(xi, yi + 1, xf, yf - 1), Gradient(xi + 1, yi + 1, xf - 1, yf - 1), u);
            return Clamp01(Blend(bottom, top, v) * 0.5f + 0.5f);
        }

        private static float Blend(float a, float b, float t) => a + (b - a) * t;

        private static float Gradient(int xi, int yi, float x, float y)
        {
            int h = xi * 374761393 + yi * 668265263;
            h = (h ^ (h >> 13)) * 1274126177;
            switch ((h ^ (h >> 16)) & 3)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                default: return -x - y;
            }
        }
    }
}
