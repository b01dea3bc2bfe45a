// Stand-in helper for UniRx's frame-based sources: runs an action at a point of every engine frame.
using System;
using UnityEngine;

namespace UniRx
{
    internal static class FrameEvents
    {
        // Update and FixedUpdate count at the start of each frame, EndOfFrame after LateUpdate.
        // The action stops at once when disposed, even within the frame's current round.
        public static IDisposable Every(FrameCountType type, Action tick)
        {
            var stopped = false;
            Action handler = () => { if (!stopped) tick(); };
            if (type == FrameCountType.EndOfFrame) EngineLoop.LateFrame += handler;
            else EngineLoop.FrameStarted += handler;
            return Disposable.Create(() =>
            {
                stopped = true;
                if (type == FrameCountType.EndOfFrame) EngineLoop.LateFrame -= handler;
                else EngineLoop.FrameStarted -= handler;
            });
        }
    }
}
