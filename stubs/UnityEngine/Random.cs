// Stand-in for the Unity engine: UnityEngine.Random, over one shared System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>A value in [0, 1].</summary>
        public static float value
        {
            get { return (float)generator.NextDouble(); }
        }

        /// <summary>An int in [min, max): the maximum is excluded, as in Unity.</summary>
        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }
}
