// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions (DG.Tweening): the chained
// settings (SetEase, SetDelay, SetLoops, OnComplete...), the Sequence building calls, and the
// control calls (Kill, Complete, Play, Pause, Restart, WaitForCompletion...). As in DOTween,
// control calls on a null tween do nothing.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Each setting touches the tween unchecked, so a null tween throws and a killed one still
    /// takes the setting; DOTween's settings return a null or inactive tween unchanged.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.SetEaseCurve(ease); return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t.parent == null) t.delay = delay; return t; }
        /// <summary>
        /// Only a Sequence parent blocks this here; DOTween also ignores SetLoops once the tween
        /// has started.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t.parent != null) return t;
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) => s.Append(t);
        public static Sequence Join(this Sequence s, Tween t) => s.Join(t);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Insert(atPosition, t);
        public static Sequence AppendInterval(this Sequence s, float interval) => s.AppendInterval(interval);
        public static Sequence PrependInterval(this Sequence s, float interval) => s.PrependInterval(interval);
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.InsertCallback(s.duration, callback);
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s.InsertCallback(atPosition, callback);
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);
        public static void Complete(this Tween t) => t?.Complete();
        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static void Restart(this Tween t) => t?.Restart();
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing && !t.complete;
        public static bool IsComplete(this Tween t) => t != null && t.complete;
        public static float Duration(this Tween t, bool includeLoops = true) =>
            t == null ? 0f : includeLoops ? t.FullDuration : t.duration;

        // Yield instructions: wait until the tween has completed (or was killed), or was killed.
        public static CustomYieldInstruction WaitForCompletion(this Tween t) =>
            new WaitUntil(() => t == null || !t.active || t.complete);
        /// <summary>
        /// Both waits return a WaitUntil, which is a CustomYieldInstruction, where DOTween returns
        /// a YieldInstruction.
        /// </summary>
        public static CustomYieldInstruction WaitForKill(this Tween t) =>
            new WaitUntil(() => t == null || !t.active);
    }
}
