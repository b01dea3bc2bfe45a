// Stand-in helper shared by the DOTween and LeanTween stand-ins: hooks them to the engine loop
// once, so each frame (before the scripts' Update) their running tweens move on by the frame's
// scaled and unscaled time.
using UnityEngine;

namespace Stubs.Tweening
{
    internal static class TweenClock
    {
        static bool hooked;

        public static void Start()
        {
            if (hooked) return;
            hooked = true;
            EngineLoop.FrameStarted += () =>
            {
                DG.Tweening.DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
                LeanTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
            };
        }
    }
}
