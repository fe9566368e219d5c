// Stand-in for the Unity engine: TerrainController names this namespace and calls nothing in it.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}
