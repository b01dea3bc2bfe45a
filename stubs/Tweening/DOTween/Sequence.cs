// Stand-in for DOTween's Sequence (DG.Tweening): a timeline of tweens, intervals and callbacks.
// Append puts a tween after everything so far, Join at the start of the last one added, Insert at
// a given time; a nested tween's delay moves its place on the timeline, as in DOTween.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> tweens = new List<(float, Tween)>();
        readonly List<(float at, TweenCallback callback)> callbacks = new List<(float, TweenCallback)>();
        float lastInsert, lastTime = -1f;

        internal Sequence() : base(0f, Ease.Linear) { }

        internal Sequence Insert(float at, Tween t)
        {
            if (t == null || !t.active || t.parent != null || t == this) return this;
            DOTween.Remove(t);
            t.parent = this;
            at += t.delay;
            t.delay = t.delayElapsed = 0f;
            if (t.loops < 0) t.loops = 1;
            t.autoKill = false;
            lastInsert = at;
            tweens.Add((at, t));
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal Sequence Append(Tween t) => Insert(duration, t);

        internal Sequence Join(Tween t) => Insert(lastInsert, t);

        internal Sequence InsertCallback(float at, TweenCallback callback)
        {
            callbacks.Add((at, callback));
            duration = Math.Max(duration, at);
            return this;
        }

        internal Sequence AppendInterval(float interval)
        {
            duration += Math.Max(0f, interval);
            return this;
        }

        internal Sequence PrependInterval(float interval)
        {
            interval = Math.Max(0f, interval);
            for (int i = 0; i < tweens.Count; i++) tweens[i] = (tweens[i].at + interval, tweens[i].tween);
            for (int i = 0; i < callbacks.Count; i++) callbacks[i] = (callbacks[i].at + interval, callbacks[i].callback);
            lastInsert += interval;
            duration += interval;
            return this;
        }

        protected override void Startup() { }

        // Moves every part to the sequence time. Going back (a new loop, a yoyo, a restart) parts
        // are rewound in reverse order, so each property ends on the value of the earliest part
        // that owns it; going forward they run in the order they were added and the callbacks
        // passed fire. Parts already at their time are left alone.
        protected override void Apply(float frac)
        {
            float time = Eased(frac) * duration;
            if (time < lastTime)
            {
                for (int i = tweens.Count - 1; i >= 0; i--)
                {
                    var (at, t) = tweens[i];
                    float local = Math.Max(0f, Math.Min(time - at, t.FullDuration));
                    if (t.started && local < t.position) t.Goto(local);
                }
                lastTime = loopType == LoopType.Yoyo ? time : -1f;
                if (lastTime >= 0f) return;
            }
            foreach (var (at, t) in tweens)
            {
                float local = Math.Min(time - at, t.FullDuration);
                if (local >= 0f && (!t.started || local > t.position)) t.Goto(local);
            }
            foreach (var (at, callback) in callbacks)
                if (at > lastTime && at <= time) callback?.Invoke();
            lastTime = time;
        }
    }
}
