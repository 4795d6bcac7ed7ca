// Plain stand-in for the engine.
namespace UnityEngine
{
    public sealed class Random
    {
        static System.Random r = new System.Random();
        public static void InitState(int seed) => r = new System.Random(seed);
        /// <summary>
        /// Never yields 1, so float Range never reaches max; Unity includes both ends.
        /// </summary>
        public static float value => (float)r.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => min < max ? r.Next(min, max) : min;
        public static Vector2 insideUnitCircle
        {
            get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.x * v.x + v.y * v.y > 1); return v; }
        }
        public static Vector3 onUnitSphere
        {
            get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1 || v.sqrMagnitude < 1e-4f); return v.normalized; }
        }
    }
}
