// Stand-in helper shared by the DOTween, LeanTween and iTween stand-ins: the standard easing
// curves, looked up by the curve's name as each library spells it ("OutQuad", "easeOutQuad").
using System;
using System.Collections.Generic;

namespace Stubs.Tweening
{
    internal static class EaseCurves
    {
        const float Pi = (float)Math.PI;
        static readonly Dictionary<string, Func<float, float>> curves = Build();

        // Looks a curve up by name; unknown names (punch, spring...) ease linearly.
        public static Func<float, float> Get(string name)
        {
            string key = name.ToLowerInvariant();
            if (key.StartsWith("ease")) key = key.Substring(4);
            return curves.TryGetValue(key, out var f) ? f : Linear;
        }

        static float Linear(float t) => t;

        static Dictionary<string, Func<float, float>> Build()
        {
            var d = new Dictionary<string, Func<float, float>>();
            void Family(string name, Func<float, float> easeIn)
            {
                d["in" + name] = easeIn;
                d["out" + name] = t => 1f - easeIn(1f - t);
                d["inout" + name] = t => t < 0.5f ? easeIn(2f * t) / 2f : 1f - easeIn(2f - 2f * t) / 2f;
            }
            d["linear"] = Linear;
            Family("sine", t => 1f - (float)Math.Cos(t * Pi / 2f));
            Family("quad", t => t * t);
            Family("cubic", t => t * t * t);
            Family("quart", t => t * t * t * t);
            Family("quint", t => t * t * t * t * t);
            Family("expo", t => t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10));
            Family("circ", t => 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t)));
            // The in-out back curve here is the in curve mirrored, so it overshoots less than the
            // libraries' in-out back curves, which enlarge their overshoot for the in-out form.
            Family("back", t => 2.70158f * t * t * t - 1.70158f * t * t);
            Family("elastic", t => t <= 0f || t >= 1f ? t
                : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * (2 * Math.PI / 3))));
            Family("bounce", t => 1f - BounceOut(1f - t));
            return d;
        }

        static float BounceOut(float t)
        {
            const float n = 7.5625f, k = 2.75f;
            if (t < 1f / k) return n * t * t;
            if (t < 2f / k) { t -= 1.5f / k; return n * t * t + 0.75f; }
            if (t < 2.5f / k) { t -= 2.25f / k; return n * t * t + 0.9375f; }
            t -= 2.625f / k;
            return n * t * t + 0.984375f;
        }
    }
}
