using System.Diagnostics;

namespace Codex
{
	public static class StopwatchExtensions
	{
		/// <summary>Milliseconds since the last reset; restarts the watch.</summary>
		public static long OutputElapsedMillSecAndReset(this Stopwatch sw)
		{
			long elapsed = sw.ElapsedMilliseconds;
			sw.Reset();
			sw.Start();
			return elapsed;
		}
	}
}
