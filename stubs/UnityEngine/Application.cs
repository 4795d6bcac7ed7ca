// Plain stand-in for the engine.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Application
    {
        static string persistent;
        /// <summary>
        /// Always false here; Unity returns true when running inside the Editor.
        /// </summary>
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath => AppContext.BaseDirectory + "Data";
        public static string persistentDataPath => persistent ??= Directory.CreateDirectory(Environment.GetEnvironmentVariable("GAME_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game")).FullName;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public sealed class Screen
    {
        // The engine keeps the chosen mode in the player's preferences for the next start.
        const string W = "Screenmanager Resolution Width", H = "Screenmanager Resolution Height", F = "Screenmanager Is Fullscreen mode";
        public static int width { get; private set; } = PlayerPrefs.HasKey(W) ? PlayerPrefs.GetInt(W) : 1280;
        public static int height { get; private set; } = PlayerPrefs.HasKey(H) ? PlayerPrefs.GetInt(H) : 720;
        public static bool fullScreen { get; set; } = PlayerPrefs.GetInt(F) == 1;
        static int refreshRate = 60;
        public static Resolution currentResolution => new() { width = width, height = height, refreshRate = refreshRate };
        /// <summary>
        /// A fixed list of three modes, unlike Unity, which reports the modes the actual monitor
        /// supports.
        /// </summary>
        public static Resolution[] resolutions => new Resolution[] { new() { width = 1280, height = 720, refreshRate = 60 }, new() { width = 1920, height = 1080, refreshRate = 60 }, new() { width = 1920, height = 1080, refreshRate = 144 } };

        // A preferred refresh rate of 0 takes the highest that the screen has for the size.
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            refreshRate = preferredRefreshRate != 0 ? preferredRefreshRate : resolutions.Where(r => r.width == width && r.height == height).Select(r => r.refreshRate).DefaultIfEmpty(60).Max();
            fullScreen = fullscreen;
            PlayerPrefs.SetInt(W, width);
            PlayerPrefs.SetInt(H, height);
            PlayerPrefs.SetInt(F, fullscreen ? 1 : 0);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300;
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// Writes the same fixed bytes on every call, unlike Unity, which saves an image of the
        /// rendered frame.
        /// </summary>
        public static void CaptureScreenshot(string filename) =>
            File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg=="));
    }

    public static class Resources
    {
        // The resources folder is the root object named "Resources": a path names its descendants.
        public static Object Load(string path)
        {
            Transform t = PlayerLoop.all.Find(g => g && g.name == "Resources" && g.transform.parent0 == null)?.transform;
            foreach (string name in path.Split('/')) t = t?.kids.Find(k => k.name == name);
            return t?.gameObject;
        }
    }

    public class GUI
    {
        /// <summary>
        /// Always false and draws nothing; Unity draws the button and returns true on the frame it
        /// is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
    }

    public class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color) => $"{B(color.r):X2}{B(color.g):X2}{B(color.b):X2}";
        static int B(float v) => (int)Math.Round(Math.Clamp(v, 0, 1) * 255);
    }
}
