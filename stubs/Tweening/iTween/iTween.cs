// Stand-in for iTween (global namespace): each call adds an iTween component to the GameObject,
// which moves, turns or scales it over the given time (or at the given speed along a path) in its
// Update, eased, ends exactly on the target, then sends "oncomplete" to the object by name and
// removes itself. A new tween of the same kind on the object replaces the old one, as in iTween.
using System;
using System.Collections;
using Stubs.Tweening;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
        easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic,
        easeInOutElastic, punch
    }

    string kind;
    Hashtable args;
    float time = 1f, delay, passed;
    bool ignoreTimeScale, begun;
    Func<float, float> ease = EaseCurves.Get(EaseType.easeOutExpo.ToString());
    Func<Action<float>> begin;
    Action<float> step;

    /// <summary>
    /// A trailing odd argument is dropped here and a repeated key keeps its last value, while
    /// iTween's Hash logs an error and returns null on an odd count, and its Hashtable.Add throws
    /// on a repeated key.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) =>
        MoveTo(target, Hash("position", position, "time", time));

    /// <summary>
    /// The islocal, orienttopath and looktarget keys that iTween's MoveTo reads have no effect
    /// here.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var t = target.transform;
        var tween = Launch(target, "move", args);
        tween.begin = () =>
        {
            Vector3 from = t.position;
            Vector3[] points;
            if (args["path"] is Vector3[] path) points = path;
            else if (args["path"] is Transform[] marks) points = Array.ConvertAll(marks, m => m.position);
            else points = new[] { Axes(args, Point(args["position"]) ?? from) };
            if (points.Length == 0 || points[0] != from)
            {
                var withStart = new Vector3[points.Length + 1];
                withStart[0] = from;
                points.CopyTo(withStart, 1);
                points = withStart;
            }
            var padded = new Vector3[points.Length + 2];
            points.CopyTo(padded, 1);
            padded[0] = points[0];
            padded[padded.Length - 1] = points[points.Length - 1];
            if (args["speed"] != null)
            {
                float length = 0f;
                for (int i = 1; i < points.Length; i++) length += Vector3.Distance(points[i - 1], points[i]);
                tween.time = length / Convert.ToSingle(args["speed"]);
            }
            return r => t.position = r >= 1f ? padded[padded.Length - 1] : LTSpline.Point(padded, r);
        };
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time) =>
        Turn(target, "rotate", Hash("rotation", rotation, "time", time), () => Quaternion.Euler(rotation));

    public static void LookTo(GameObject target, Vector3 looktarget, float time) =>
        LookTo(target, Hash("looktarget", looktarget, "time", time));

    public static void LookTo(GameObject target, Hashtable args) =>
        Turn(target, "look", args, () =>
            Quaternion.LookRotation((Point(args["looktarget"]) ?? target.transform.position + target.transform.forward) - target.transform.position));

    /// <summary>
    /// Slerps the whole rotation, where iTween eases each Euler angle on its own, so the poses
    /// midway can differ.
    /// </summary>
    static void Turn(GameObject target, string kind, Hashtable args, Func<Quaternion> end)
    {
        var t = target.transform;
        Launch(target, kind, args).begin = () =>
        {
            Quaternion from = t.rotation, to = end();
            return r => t.rotation = r >= 1f ? to : Quaternion.Slerp(from, to, r);
        };
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        var t = target.transform;
        Launch(target, "scale", args).begin = () =>
        {
            Vector3 from = t.localScale, to = Axes(args, Point(args["scale"]) ?? from);
            return r => t.localScale = r >= 1f ? to : from + (to - from) * r;
        };
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>()) Destroy(tween);
    }

    /// <summary>
    /// The looptype and onstart keys are ignored here, so each tween runs once and sends no start
    /// message, unlike iTween.
    /// </summary>
    static iTween Launch(GameObject target, string kind, Hashtable args)
    {
        foreach (var old in target.GetComponents<iTween>())
            if (old.kind == kind) { old.enabled = false; Destroy(old); }
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        if (args["time"] != null) tween.time = Convert.ToSingle(args["time"]);
        if (args["delay"] != null) tween.delay = Convert.ToSingle(args["delay"]);
        if (args["ignoretimescale"] is bool ignore) tween.ignoreTimeScale = ignore;
        if (args["easetype"] != null) tween.ease = EaseCurves.Get(args["easetype"].ToString());
        return tween;
    }

    static Vector3? Point(object value) =>
        value is Vector3 v ? v : value is Transform t ? t.position : (Vector3?)null;

    static Vector3 Axes(Hashtable args, Vector3 v)
    {
        if (args["x"] != null) v.x = Convert.ToSingle(args["x"]);
        if (args["y"] != null) v.y = Convert.ToSingle(args["y"]);
        if (args["z"] != null) v.z = Convert.ToSingle(args["z"]);
        return v;
    }

    void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0f) { delay -= dt; if (delay > 0f) return; dt = -delay; delay = 0f; }
        if (!begun)
        {
            begun = true;
            step = begin?.Invoke();
        }
        passed += dt;
        float r = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        step?.Invoke(r >= 1f ? 1f : ease(r));
        Send("onupdate", "onupdatetarget", "onupdateparams");
        if (r < 1f) return;
        enabled = false;
        Send("oncomplete", "oncompletetarget", "oncompleteparams");
        Destroy(this);
    }

    void Send(string method, string targetKey, string paramsKey)
    {
        if (!(args[method] is string name)) return;
        var receiver = args[targetKey] as GameObject ?? gameObject;
        receiver.SendMessage(name, args[paramsKey], SendMessageOptions.DontRequireReceiver);
    }
}
