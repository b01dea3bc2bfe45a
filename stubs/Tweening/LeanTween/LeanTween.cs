// Stand-in for LeanTween's static LeanTween class (global namespace): the tween-making calls the
// game uses (value, move, scale, rotate, delayedCall, moveSpline...; alpha and colour are in
// LeanTweenColor.cs), cancel and isTweening, and the list of running tweens the engine loop moves
// on each frame.
using System;
using System.Collections.Generic;
using Stubs.Tweening;
using UnityEngine;

public static partial class LeanTween
{
    static readonly List<LTDescr> running = new List<LTDescr>();

    // A tween whose object was destroyed ends; a callback that throws is logged and the others go on.
    internal static void Update(float deltaTime, float unscaledDeltaTime)
    {
        foreach (var d in running.ToArray())
        {
            if (d.done) continue;
            if (!ReferenceEquals(d.target, null) && d.target == null) { d.done = true; continue; }
            try { if (!d.Update(d.ignoreTimeScale ? unscaledDeltaTime : deltaTime)) d.done = true; }
            catch (Exception e) { Debug.LogException(e); }
        }
        running.RemoveAll(d => d.done);
    }

    internal static LTDescr Push(GameObject target, float time, Vector4 to, Func<Vector4> read, Action<Vector4> write)
    {
        var d = new LTDescr(target, time) { to = to, read = read, write = write };
        running.Add(d);
        TweenClock.Start();
        return d;
    }

    internal static Vector4 V(float x, float y = 0f, float z = 0f, float w = 0f) => new Vector4(x, y, z, w);
    internal static Vector4 V(Vector3 v) => new Vector4(v.x, v.y, v.z, 0f);
    internal static Vector4 V(Color c) => new Vector4(c.r, c.g, c.b, c.a);
    internal static Vector3 V3(Vector4 v) => new Vector3(v.x, v.y, v.z);
    internal static Color C(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

    // value: the tween only calls back.

    public static LTDescr value(GameObject gameObject, float from, float to, float time) =>
        Push(gameObject, time, V(to), null, null).setFrom(from);

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) =>
        value(gameObject, from, to, time).setOnUpdate(callOnUpdate);

    public static LTDescr value(GameObject gameObject, Action<float, object> callOnUpdate, float from, float to, float time) =>
        value(gameObject, from, to, time).setOnUpdate(callOnUpdate);

    public static LTDescr value(GameObject gameObject, Action<Vector2> callOnUpdate, Vector2 from, Vector2 to, float time) =>
        Push(gameObject, time, V(to.x, to.y), null, null).setFrom(new Vector3(from.x, from.y, 0f)).setOnUpdate(callOnUpdate);

    public static LTDescr value(GameObject gameObject, Action<Vector3> callOnUpdate, Vector3 from, Vector3 to, float time) =>
        Push(gameObject, time, V(to), null, null).setFrom(from).setOnUpdate(callOnUpdate);

    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        var d = Push(gameObject, time, V(to), null, null).setOnUpdateColor(callOnUpdate);
        d.from = V(from);
        d.hasFrom = true;
        return d;
    }

    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time) =>
        Push(gameObject, time, V(to.x, to.y), null, null).setFrom(new Vector3(from.x, from.y, 0f));

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time) =>
        Push(gameObject, time, V(to), null, null).setFrom(from);

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time) =>
        value(gameObject, (Action<Color>)null, from, to, time);

    public static LTDescr delayedCall(float delayTime, Action callback) => delayedCall(null, delayTime, callback);

    public static LTDescr delayedCall(float delayTime, Action<object> callback) => delayedCall(null, delayTime, callback);

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        var d = Push(gameObject, delayTime, default, null, null).setOnComplete(callback);
        d.isDelayedCall = true;
        return d;
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action<object> callback)
    {
        var d = Push(gameObject, delayTime, default, null, null).setOnComplete(callback);
        d.isDelayedCall = true;
        return d;
    }

    // Moves.

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Push(gameObject, time, V(to), () => V(t.position), v => t.position = V3(v));
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time) =>
        Push(rectTrans.gameObject, time, V(to), () => V(rectTrans.anchoredPosition3D), v => rectTrans.anchoredPosition3D = V3(v));

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Push(gameObject, time, V(to), () => V(t.localPosition), v => t.localPosition = V3(v));
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time) => Axis(gameObject, 0, to, time, false);
    public static LTDescr moveY(GameObject gameObject, float to, float time) => Axis(gameObject, 1, to, time, false);
    public static LTDescr moveZ(GameObject gameObject, float to, float time) => Axis(gameObject, 2, to, time, false);
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) => Axis(gameObject, 0, to, time, true);
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) => Axis(gameObject, 1, to, time, true);
    public static LTDescr moveLocalZ(GameObject gameObject, float to, float time) => Axis(gameObject, 2, to, time, true);

    static LTDescr Axis(GameObject gameObject, int axis, float to, float time, bool local)
    {
        var t = gameObject.transform;
        return Push(gameObject, time, V(to),
            () => V((local ? t.localPosition : t.position)[axis]),
            v =>
            {
                var p = local ? t.localPosition : t.position;
                p[axis] = v.x;
                if (local) t.localPosition = p; else t.position = p;
            });
    }

    public static LTDescr moveSpline(GameObject gameObject, Vector3[] to, float time)
    {
        var t = gameObject.transform;
        var d = Push(gameObject, time, default, null, v => t.position = V3(v));
        d.path = ratio => V(LTSpline.Point(to, ratio));
        return d;
    }

    // Scales.

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Push(gameObject, time, V(to), () => V(t.localScale), v => t.localScale = V3(v));
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) => scale(rectTrans.gameObject, to, time);

    public static LTDescr scaleX(GameObject gameObject, float to, float time) => ScaleAxis(gameObject, 0, to, time);
    public static LTDescr scaleY(GameObject gameObject, float to, float time) => ScaleAxis(gameObject, 1, to, time);

    static LTDescr ScaleAxis(GameObject gameObject, int axis, float to, float time)
    {
        var t = gameObject.transform;
        return Push(gameObject, time, V(to), () => V(t.localScale[axis]),
            v => { var s = t.localScale; s[axis] = v.x; t.localScale = s; });
    }

    // Rotations, in euler degrees, turning the short way round as LeanTween does.

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        var d = Push(gameObject, time, V(to), null, v => t.eulerAngles = V3(v));
        d.read = () =>
        {
            var from = t.eulerAngles;
            d.to = V(closestRot(from.x, to.x), closestRot(from.y, to.y), closestRot(from.z, to.z));
            return V(from);
        };
        return d;
    }

    // Turns a RectTransform by the given degrees about its z axis.
    public static LTDescr rotate(RectTransform rectTrans, float to, float time)
    {
        Quaternion start = Quaternion.identity;
        return Push(rectTrans.gameObject, time, V(to), () => { start = rectTrans.localRotation; return default; },
            v => rectTrans.localRotation = start * Quaternion.AngleAxis(v.x, Vector3.forward));
    }

    public static LTDescr rotateX(GameObject gameObject, float to, float time) => RotateAxis(gameObject, 0, to, time);
    public static LTDescr rotateY(GameObject gameObject, float to, float time) => RotateAxis(gameObject, 1, to, time);
    public static LTDescr rotateZ(GameObject gameObject, float to, float time) => RotateAxis(gameObject, 2, to, time);

    static LTDescr RotateAxis(GameObject gameObject, int axis, float to, float time)
    {
        var t = gameObject.transform;
        var d = Push(gameObject, time, V(to), null, v => { var e = t.eulerAngles; e[axis] = v.x; t.eulerAngles = e; });
        d.read = () =>
        {
            float from = t.eulerAngles[axis];
            d.to = V(closestRot(from, to));
            return V(from);
        };
        return d;
    }

    // Turns by add degrees about the given local axis.
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        var t = gameObject.transform;
        Quaternion start = Quaternion.identity;
        return Push(gameObject, time, V(add), () => { start = t.localRotation; return default; },
            v => t.localRotation = start * Quaternion.AngleAxis(v.x, axis));
    }

    // The shortest way from one angle to another: to, or to a full turn below or above.
    public static float closestRot(float from, float to)
    {
        float minusWhole = to - 360f, plusWhole = to + 360f;
        float toDiff = Mathf.Abs(to - from), minusDiff = Mathf.Abs(minusWhole - from), plusDiff = Mathf.Abs(plusWhole - from);
        if (toDiff < minusDiff && toDiff < plusDiff) return to;
        return minusDiff < plusDiff ? minusWhole : plusWhole;
    }

    // Cancelling and asking.

    public static void cancel(GameObject gameObject) => cancel(gameObject, false);

    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        foreach (var d in running.ToArray())
            if (!d.done && d.target == gameObject && gameObject != null) Stop(d, callOnComplete);
    }

    public static void cancel(RectTransform rectTrans) => cancel(rectTrans.gameObject, false);

    /// <summary>
    /// The gameObject plays no part here: any running tween with that id is cancelled, where
    /// LeanTween cancels it only if it still belongs to that object.
    /// </summary>
    public static void cancel(GameObject gameObject, int uniqueId) => cancel(uniqueId);

    public static void cancel(int uniqueId) => cancel(uniqueId, false);

    public static void cancel(int uniqueId, bool callOnComplete)
    {
        var d = running.Find(x => x.uniqueId == uniqueId && !x.done);
        if (d != null) Stop(d, callOnComplete);
    }

    public static void cancelAll() => cancelAll(false);

    public static void cancelAll(bool callComplete)
    {
        foreach (var d in running.ToArray()) if (!d.done) Stop(d, callComplete);
    }

    static void Stop(LTDescr d, bool callOnComplete)
    {
        d.done = true;
        if (callOnComplete) d.onComplete?.Invoke();
    }

    public static bool isTweening(GameObject gameObject) => running.Exists(d => !d.done && d.target == gameObject);

    public static bool isTweening(RectTransform rectTrans) => isTweening(rectTrans.gameObject);

    public static bool isTweening(int uniqueId) => running.Exists(d => !d.done && d.uniqueId == uniqueId);
}
