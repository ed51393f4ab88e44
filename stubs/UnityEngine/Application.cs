// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: Application, Debug, Time, Screen,
// SystemInfo and QualitySettings, answering from this machine and from what they are given.
using System;
using System.IO;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum RuntimePlatform
    {
        Android,
        LinuxPlayer
    }

    public enum ScreenOrientation
    {
        LandscapeRight
    }

    /// <summary>
    /// The running program.
    /// </summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// Raised by every Debug.Log*, and for exceptions thrown out of scripts.
        /// </summary>
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// The folder that holds the game's files: the program's folder.
        /// </summary>
        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        /// <summary>
        /// The folder named by the GAME_DATA_DIR environment variable, or ".game" in the user's home;
        /// made when first asked for.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game");
                }
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Nothing is opened here: the address is printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>
        /// Ends the frame loop after the current frame (EngineHost.QuitRequested).
        /// </summary>
        public static void Quit()
        {
            Engine.sQuitRequested = true;
        }

        private static bool sRaising;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler == null || sRaising)
            {
                return;
            }
            sRaising = true;
            try
            {
                handler(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in a log handler: " + e);
            }
            finally
            {
                sRaising = false;
            }
        }
    }

    /// <summary>
    /// Prints to the console and raises Application.logMessageReceived.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log, null); }
        public static void LogWarning(object message) { Write(message, LogType.Warning, null); }
        public static void LogError(object message) { Write(message, LogType.Error, null); }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? string.Empty);
        }

        private static void Write(object message, LogType type, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? string.Empty : type.ToString() + ": ";
            Console.WriteLine(prefix + text);
            if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace))
            {
                Console.WriteLine(stackTrace);
            }
            Application.RaiseLog(text, stackTrace ?? string.Empty, type);
        }
    }

    /// <summary>
    /// Time of the frame loop: each EngineHost frame adds its length.
    /// </summary>
    public static class Time
    {
        internal static float sTime;
        internal static float sUnscaledTime;
        internal static float sDeltaTime;
        internal static float sFixedTime;
        internal static bool sInFixedStep;
        private static int sFrameCount;

        public static float time { get { return sInFixedStep ? sFixedTime : sTime; } }
        public static float unscaledTime { get { return sUnscaledTime; } }
        public static float deltaTime { get { return sInFixedStep ? fixedDeltaTime : sDeltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get { return sFrameCount; } }

        private static readonly DateTime sProcessStart = System.Diagnostics.Process.GetCurrentProcess().StartTime.ToUniversalTime();

        /// <summary>
        /// Real seconds since the program started, as in Unity (the wall clock, not the frames' clock).
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)(DateTime.UtcNow - sProcessStart).TotalSeconds; } }

        internal static void BeginFrame(float seconds)
        {
            sFrameCount++;
            sUnscaledTime += seconds;
            sDeltaTime = Math.Min(seconds, maximumDeltaTime) * timeScale;
            sTime += sDeltaTime;
        }
    }

    /// <summary>
    /// A display mode.
    /// </summary>
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    /// <summary>
    /// The window: 1334 x 750 unless SetResolution says otherwise.
    /// </summary>
    public static class Screen
    {
        internal static int sWidth = 1334;
        internal static int sHeight = 750;
        internal static int sRefreshRate = 60;

        public static int width { get { return sWidth; } }
        public static int height { get { return sHeight; } }
        public static float dpi { get { return 326f; } }
        public static bool fullScreen { get; set; }

        public static Resolution currentResolution
        {
            get
            {
                Resolution r = new Resolution();
                r.width = sWidth;
                r.height = sHeight;
                r.refreshRate = sRefreshRate;
                return r;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen, 0);
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            if (width > 0 && height > 0)
            {
                sWidth = width;
                sHeight = height;
            }
            if (preferredRefreshRate > 0)
            {
                sRefreshRate = preferredRefreshRate;
            }
            fullScreen = fullscreen;
        }
    }

    /// <summary>
    /// This machine, as .NET sees it; the graphics card is a fixed placeholder (nothing is drawn).
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.Null; } }
        public static string graphicsDeviceVersion { get { return "None"; } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static bool graphicsMultiThreaded { get { return false; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int processorFrequency { get { return 0; } }

        /// <summary>
        /// Megabytes of memory this program may use.
        /// </summary>
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }

    /// <summary>
    /// Quality levels: Unity's default six names; the level and settings are kept as set.
    /// </summary>
    public static class QualitySettings
    {
        private static int sLevel = 5;

        public static string[] names
        {
            get { return new string[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; }
        }

        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }

        public static int GetQualityLevel()
        {
            return sLevel;
        }

        public static void SetQualityLevel(int index)
        {
            sLevel = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }

    /// <summary>
    /// Editor drawing aids: nothing is drawn.
    /// </summary>
    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    /// <summary>
    /// GPU copies: nothing is drawn.
    /// </summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Null,
        Metal
    }

    public enum ShadowCastingMode
    {
        Off
    }

    /// <summary>
    /// A list of rendering commands: nothing is drawn, so it holds nothing.
    /// </summary>
    public class CommandBuffer : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

