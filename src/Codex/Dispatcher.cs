using System;

namespace Codex
{
    /// <summary>
    /// Runs work that touches engine objects. All battle code runs on the engine loop's thread,
    /// so the work runs at once, before the caller's next statement (callers rely on that order).
    /// </summary>
    public static class Dispatcher
    {
        public static void Perform(Action action)
        {
            if (action != null)
                action();
        }
    }
}
