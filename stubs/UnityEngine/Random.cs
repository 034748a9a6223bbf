// Stand-in for Unity's engine (UnityEngine): Random, backed by System.Random with a fixed start seed so runs repeat.
namespace UnityEngine
{
    /// <summary>
    /// Draws every value from one seeded System.Random, so runs repeat; setting seed or calling
    /// host_reset restarts the sequence, and vectors come from rejecting samples outside the unit
    /// ball.
    /// </summary>
    public static class Random
    {
        const int DefaultSeed = 12345;
        static System.Random s_rng = new System.Random(DefaultSeed);
        static int s_seed = DefaultSeed;

        public static int seed { get => s_seed; set { s_seed = value; s_rng = new System.Random(value); } }
        public static void host_reset() { seed = DefaultSeed; }

        public static float value => (float)s_rng.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max); // max exclusive

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                while (true) { var v = insideUnitSphere; if (v.sqrMagnitude > 1e-6f) return v.normalized; }
            }
        }
        // Uniformly distributed rotation (Shoemake).
        public static Quaternion rotation
        {
            get
            {
                double u1 = s_rng.NextDouble(), u2 = s_rng.NextDouble() * 2 * System.Math.PI, u3 = s_rng.NextDouble() * 2 * System.Math.PI;
                double a = System.Math.Sqrt(1 - u1), b = System.Math.Sqrt(u1);
                return new Quaternion((float)(a * System.Math.Sin(u2)), (float)(a * System.Math.Cos(u2)), (float)(b * System.Math.Sin(u3)), (float)(b * System.Math.Cos(u3)));
            }
        }
    }
}
