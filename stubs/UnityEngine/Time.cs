// Stand-in for the Unity engine: Time. EngineLoop advances it by the deltaTime each Frame is given;
// realtimeSinceStartup is the real clock. There is no time scale, so unscaled equals scaled.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static float frameDeltaTime;
        // During FixedUpdate deltaTime is the fixed step, as in Unity.
        internal static bool inFixedStep;

        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDeltaTime;

        public static float unscaledDeltaTime => frameDeltaTime;

        public static float time { get; private set; }

        public static int frameCount { get; private set; }

        public static float fixedDeltaTime => 0.02f;

        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        internal static void BeginFrame(float deltaTime)
        {
            frameDeltaTime = deltaTime;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            frameDeltaTime = 0f;
            time = 0f;
            frameCount = 0;
        }
    }
}
