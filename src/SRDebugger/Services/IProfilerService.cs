/*
 * Exposes frame timing: average and last frame times, plus a circular buffer of ProfilerFrame
 * records holding frame, other, render and update times as doubles.
 */
namespace SRDebugger.Services
{
    public interface IProfilerService
    {
        float AverageFrameTime { get; }

        float LastFrameTime { get; }

        CircularBuffer<ProfilerFrame> FrameBuffer { get; } 
    }

    public struct ProfilerFrame
    {
        public double FrameTime;
        public double OtherTime;
        public double RenderTime;
        public double UpdateTime;
    }
}
