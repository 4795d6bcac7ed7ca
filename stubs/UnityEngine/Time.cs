// Plain stand-in for the engine.
using System.Diagnostics;

namespace UnityEngine
{
    public class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// Internal here; public in Unity.
        /// </summary>
        internal static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }
}
