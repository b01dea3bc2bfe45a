// Stand-in for LeanTween's LTDescr (global namespace): one running tween. It waits its delay,
// takes its start value (unless setFrom gave one), moves the value from start to end over its
// time with its easing, calls its update callbacks, loops (clamp or ping-pong) as asked, and on
// the end writes exactly the end value and calls its completion callbacks.
using System;
using Stubs.Tweening;
using UnityEngine;

public class LTDescr
{
    static int lastId;

    public Action onComplete;
    public readonly int uniqueId = ++lastId;
    public int id => uniqueId;

    internal GameObject target;
    internal float time, delay, passed;
    internal Vector4 from, to;
    internal bool hasFrom, started, paused, done, ignoreTimeScale, destroyOnComplete, isDelayedCall;
    internal int loopCount = 1, direction = 1;
    internal LeanTweenType loopType = LeanTweenType.once;
    internal Func<Vector4> read;
    internal Action<Vector4> write;
    internal Func<float, Vector4> path;

    Func<float, float> ease = EaseCurves.Get("linear");
    Action<float> onUpdateFloat;
    Action<float, object> onUpdateFloatObject;
    Action<Vector2> onUpdateVector2;
    Action<Vector3> onUpdateVector3;
    Action<Color> onUpdateColor;
    Action<object> onCompleteObject;
    object onCompleteParam, onUpdateParam;
    Action onStart;
    bool onCompleteOnRepeat;

    internal LTDescr(GameObject target, float time)
    {
        this.target = target;
        this.time = Math.Max(0f, time);
    }

    public LTDescr setEase(LeanTweenType easeType) { ease = EaseCurves.Get(easeType.ToString()); return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setTime(float time) { this.time = Math.Max(0f, time); return this; }
    public LTDescr setFrom(float from) => setFrom(new Vector3(from, 0f, 0f));
    public LTDescr setFrom(Vector3 from) { this.from = new Vector4(from.x, from.y, from.z, 0f); hasFrom = true; return this; }
    public LTDescr setLoopClamp() { loopType = LeanTweenType.clamp; loopCount = -1; return this; }
    public LTDescr setLoopClamp(int loops) { loopType = LeanTweenType.clamp; loopCount = loops; return this; }
    public LTDescr setLoopPingPong() { loopType = LeanTweenType.pingPong; loopCount = -1; return this; }
    /// <summary>
    /// Each ping-pong leg counts as one loop here, so setLoopPingPong(2) runs out and back once;
    /// LeanTween doubles the count it is given, so each loop is a full round trip.
    /// </summary>
    public LTDescr setLoopPingPong(int loops) { loopType = LeanTweenType.pingPong; loopCount = loops; return this; }
    public LTDescr setRepeat(int repeat) { loopCount = repeat; if (loopType == LeanTweenType.once) loopType = LeanTweenType.clamp; return this; }
    public LTDescr setUseEstimatedTime(bool useEstimatedTime) { ignoreTimeScale = useEstimatedTime; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { ignoreTimeScale = useUnScaledTime; return this; }
    public LTDescr setDestroyOnComplete(bool doesDestroy) { destroyOnComplete = doesDestroy; return this; }
    public LTDescr setOnCompleteOnRepeat(bool isOn) { onCompleteOnRepeat = isOn; return this; }
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnComplete(Action<object> onComplete) { onCompleteObject = onComplete; return this; }
    public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam)
    {
        onCompleteObject = onComplete;
        this.onCompleteParam = onCompleteParam;
        return this;
    }
    public LTDescr setOnCompleteParam(object onCompleteParam) { this.onCompleteParam = onCompleteParam; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<float, object> onUpdate, object onUpdateParam = null)
    {
        onUpdateFloatObject = onUpdate;
        this.onUpdateParam = onUpdateParam;
        return this;
    }
    // The unused parameter is LeanTween's: it makes the float overload win for an untyped lambda.
    public LTDescr setOnUpdate(Action<Vector2> onUpdate, object onUpdateParam = null) { onUpdateVector2 = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Vector3> onUpdate, object onUpdateParam = null) { onUpdateVector3 = onUpdate; return this; }
    public LTDescr setOnUpdateVector2(Action<Vector2> onUpdate) { onUpdateVector2 = onUpdate; return this; }
    public LTDescr setOnUpdateVector3(Action<Vector3> onUpdate) { onUpdateVector3 = onUpdate; return this; }
    public LTDescr setOnUpdateColor(Action<Color> onUpdate) { onUpdateColor = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Color> onUpdate) => setOnUpdateColor(onUpdate);
    public LTDescr pause() { paused = true; return this; }
    public LTDescr resume() { paused = false; return this; }

    // Drops every callback, so a descriptor kept after a cancel can no longer call back.
    public void cleanup()
    {
        onComplete = null;
        onCompleteObject = null;
        onStart = null;
        onUpdateFloat = null;
        onUpdateFloatObject = null;
        onUpdateVector2 = null;
        onUpdateVector3 = null;
        onUpdateColor = null;
    }

    // One frame; returns false once the tween has finished.
    internal bool Update(float dt)
    {
        if (done) return false;
        if (paused) return true;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return true;
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            if (!hasFrom && read != null) from = read();
            onStart?.Invoke();
        }
        passed += dt;
        while (passed >= time)
        {
            if (loopCount > 0) loopCount--;
            if (loopCount == 0 || loopType == LeanTweenType.once)
            {
                Set(direction > 0 ? 1f : 0f);
                done = true;
                Complete();
                return false;
            }
            if (onCompleteOnRepeat || isDelayedCall) Complete();
            if (done || time <= 0f) return !done;
            passed -= time;
            if (loopType == LeanTweenType.pingPong) direction = -direction;
        }
        float ratio = time > 0f ? passed / time : 1f;
        Set(direction > 0 ? ratio : 1f - ratio);
        return true;
    }

    void Set(float ratio)
    {
        Vector4 value = ratio >= 1f ? (path != null ? path(1f) : to)
            : ratio <= 0f ? (path != null ? path(0f) : from)
            : path != null ? path(ease(ratio)) : from + (to - from) * ease(ratio);
        write?.Invoke(value);
        onUpdateFloat?.Invoke(value.x);
        onUpdateFloatObject?.Invoke(value.x, onUpdateParam);
        onUpdateVector2?.Invoke(new Vector2(value.x, value.y));
        onUpdateVector3?.Invoke(new Vector3(value.x, value.y, value.z));
        onUpdateColor?.Invoke(new Color(value.x, value.y, value.z, value.w));
    }

    void Complete()
    {
        onComplete?.Invoke();
        onCompleteObject?.Invoke(onCompleteParam);
        if (done && destroyOnComplete && target != null) UnityEngine.Object.Destroy(target);
    }
}
