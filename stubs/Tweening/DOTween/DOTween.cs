// Stand-in for DOTween's static classes DOTween and DOVirtual (DG.Tweening): creation of
// sequences and virtual tweens, the list of running tweens the engine loop drives each frame
// (scaled time, or unscaled for SetUpdate(true)), and the global complete/kill calls.
using System;
using System.Collections.Generic;
using Stubs.Tweening;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;

        static readonly List<Tween> running = new List<Tween>();

        internal static void Add(Tween t)
        {
            running.Add(t);
            TweenClock.Start();
        }

        internal static void Remove(Tween t) => running.Remove(t);

        // A callback that throws is logged, as DOTween's safe mode does; the other tweens go on.
        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in running.ToArray())
            {
                try { t.Tick(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new ValueTweener<float>(() => getter(), x => setter(x), endValue, duration, Lerp.Float, Lerp.AddFloat);

        public static int CompleteAll(bool withCallbacks = false)
        {
            var all = running.ToArray();
            foreach (var t in all) t.Complete();
            return all.Length;
        }

        public static int KillAll(bool complete = false)
        {
            var all = running.ToArray();
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            var hit = running.FindAll(t => Equals(t.target, targetOrId));
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return new ValueTweener<float>(() => value, x => { value = x; onVirtualUpdate?.Invoke(x); },
                to, duration, Lerp.Float, Lerp.AddFloat);
        }
    }
}
