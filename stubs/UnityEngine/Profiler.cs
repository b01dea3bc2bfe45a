// Stand-in for the engine's UnityEngine.Profiler: memory figures from the .NET garbage collector.
namespace UnityEngine
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static uint GetTotalAllocatedMemory() => (uint)System.GC.GetTotalMemory(false);
        public static uint GetTotalReservedMemory() => (uint)System.GC.GetGCMemoryInfo().HeapSizeBytes;
        public static uint GetTotalUnusedReservedMemory() => GetTotalReservedMemory() - GetTotalAllocatedMemory();
    }
}
