// Stand-in for DOTween's Tween and Tweener (DG.Tweening): a tween moves a value over its duration
// on the engine loop, eased, honouring delay and loops, and lands exactly on its end value; its
// callbacks fire as DOTween fires them. Free tweens are driven by DOTween's active list; tweens
// put in a Sequence are driven by the sequence.
using System;
using Stubs.Tweening;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public TweenCallback onComplete, onKill, onStart, onUpdate;

        internal float duration, delay, delayElapsed, position;
        internal int loops = 1, lastLoop;
        internal LoopType loopType = LoopType.Restart;
        internal Func<float, float> easeCurve;
        internal bool isRelative, isIndependentUpdate, autoKill = DOTween.defaultAutoKill;
        internal bool active = true, playing = true, started, complete;
        internal Sequence parent;
        internal object target;

        protected Tween(float duration, Ease ease)
        {
            this.duration = Math.Max(0f, duration);
            SetEaseCurve(ease);
            DOTween.Add(this);
        }

        internal void SetEaseCurve(Ease ease) => easeCurve = EaseCurves.Get(ease.ToString());

        internal float FullDuration =>
            duration <= 0f ? 0f : loops < 0 ? float.PositiveInfinity : duration * loops;

        internal float Eased(float frac) => frac <= 0f || frac >= 1f ? frac : easeCurve(frac);

        // One frame of a free tween: the delay runs first, the rest moves the tween on.
        internal void Tick(float dt)
        {
            if (!active || !playing || parent != null) return;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            Goto(position + dt);
            if (complete && autoKill) Kill(false);
        }

        // Puts the tween at a time of its whole run (loops included) and applies the value there.
        internal void Goto(float to)
        {
            if (target is UnityEngine.Object o && o == null) { Kill(false); return; }
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
            }
            float full = FullDuration;
            position = Math.Min(Math.Max(to, 0f), full);
            int loop;
            float frac;
            if (position >= full) { loop = Math.Max(0, loops - 1); frac = 1f; }
            else { loop = (int)(position / duration); frac = (position - loop * duration) / duration; }
            if (loop != lastLoop)
            {
                Apply(Backwards(lastLoop) ? 0f : 1f);
                lastLoop = loop;
            }
            Apply(Backwards(loop) ? 1f - frac : frac);
            onUpdate?.Invoke();
            if (position < full) complete = false;
            else if (!complete)
            {
                complete = true;
                onComplete?.Invoke();
            }
        }

        bool Backwards(int loop) => loopType == LoopType.Yoyo && loop % 2 == 1;

        // Called once, when the tween first starts, to take its start values.
        protected abstract void Startup();

        // Applies the value at the given unclamped fraction of one loop (0 start, 1 end).
        protected abstract void Apply(float frac);

        internal void Complete()
        {
            if (!active || parent != null || loops < 0) return;
            Goto(FullDuration);
            if (autoKill) Kill(false);
        }

        internal void Kill(bool completeFirst)
        {
            if (!active || parent != null) return;
            if (completeFirst && !complete && loops >= 0) Goto(FullDuration);
            active = playing = false;
            DOTween.Remove(this);
            onKill?.Invoke();
        }

        internal void Restart()
        {
            if (!active || parent != null) return;
            delayElapsed = 0f;
            if (started) Goto(0f);
            playing = true;
        }
    }

    public abstract class Tweener : Tween
    {
        protected Tweener(float duration) : base(duration, DOTween.defaultEaseType) { }

        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1f);
    }

    // A tweener over one value of type T, read and written through a getter and a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly Func<T> lateEnd;
        T start, end;
        bool hasStart;

        // lateEnd, when given, computes the end value when the tween starts (e.g. a look-at).
        public ValueTweener(Func<T> get, Action<T> set, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T> lateEnd = null) : base(duration)
        {
            this.get = get;
            this.set = set;
            this.end = end;
            this.lerp = lerp;
            this.add = add;
            this.lateEnd = lateEnd;
        }

        protected override void Startup()
        {
            if (!hasStart) start = get();
            if (lateEnd != null) end = lateEnd();
            if (isRelative && add != null) end = add(start, end);
        }

        protected override void Apply(float frac) =>
            set(frac >= 1f ? end : frac <= 0f ? start : lerp(start, end, Eased(frac)));

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
        {
            start = newStartValue is T v ? v : (T)Convert.ChangeType(newStartValue, typeof(T));
            hasStart = true;
            if (newDuration > 0f) duration = newDuration;
            return this;
        }
    }
}
