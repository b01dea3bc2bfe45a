// Stand-in for the engine's UnityEngine.Random: a seedable pseudo-random source.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random _random = new System.Random();
        static int _seed;

        public static int seed
        {
            get => _seed;
            set { _seed = value; _random = new System.Random(value); }
        }

        public static float value => (float)_random.NextDouble();

        // Float range: min inclusive, max inclusive (as the engine's).
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);

        // Int range: min inclusive, max exclusive; answers min when max <= min.
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);

        public static float RandomRange(float min, float max) => Range(min, max);
        public static int RandomRange(int min, int max) => Range(min, max);
    }
}
