// Stand-in for the engine's animation assets: AnimationClip (a named length with its events),
// AnimationEvent, and AnimationCurve (keys evaluated with Hermite tangents, as the engine does).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public class AnimationClip : Object
    {
        private AnimationEvent[] clipEvents = new AnimationEvent[0];

        // The engine reads these from the asset; the stand-in lets them be set.
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }

        public bool isLooping
        {
            get { return wrapMode == WrapMode.Loop; }
        }

        public AnimationEvent[] events
        {
            get { return (AnimationEvent[])clipEvents.Clone(); }
            set { clipEvents = value ?? new AnimationEvent[0]; }
        }

        public void AddEvent(AnimationEvent evt)
        {
            var list = new List<AnimationEvent>(clipEvents) { evt };
            clipEvents = list.ToArray();
        }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value, float inTangent = 0f, float outTangent = 0f)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    public class AnimationCurve
    {
        private readonly List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            if (keys != null) foreach (var key in keys) AddKey(key);
        }

        public Keyframe[] keys
        {
            get { return keyList.ToArray(); }
            set { keyList.Clear(); if (value != null) foreach (var key in value) AddKey(key); }
        }

        public int length
        {
            get { return keyList.Count; }
        }

        /// <summary>
        /// A key at a time already present is inserted after it here, whereas the engine refuses it
        /// and returns -1.
        /// </summary>
        public int AddKey(Keyframe key)
        {
            var index = keyList.FindIndex(k => k.time > key.time);
            if (index < 0) index = keyList.Count;
            keyList.Insert(index, key);
            return index;
        }

        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        // Before the first key and after the last the curve holds the end value.
        public float Evaluate(float time)
        {
            if (keyList.Count == 0) return 0f;
            // Both ends always clamp here, whereas the engine's curve can loop or ping-pong
            // through preWrapMode and postWrapMode.
            if (time <= keyList[0].time) return keyList[0].value;
            var last = keyList[keyList.Count - 1];
            if (time >= last.time) return last.value;
            var i = keyList.FindIndex(k => k.time > time);
            var a = keyList[i - 1];
            var b = keyList[i];
            var span = b.time - a.time;
            var t = (time - a.time) / span;
            var t2 = t * t;
            var t3 = t2 * t;
            // An infinite tangent gives a non-finite result here, whereas the engine steps, and
            // weighted tangents are ignored.
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * span * a.outTangent
                + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * span * b.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }
}
