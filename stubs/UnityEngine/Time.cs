// Stand-in for UnityEngine.Time: the simulated clock of the player loop (EngineLoop). A class, not a
// static one, as in the engine: the code declares a field of this type.
namespace UnityEngine
{
    public class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; } = EngineLoop.FrameTime;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount { get; internal set; }
    }
}
