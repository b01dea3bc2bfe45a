// Stand-in for the engine's UnityEngine.Animator. There is no state machine: the current state
// is the one last played (at first the controller's first clip), or the one a trigger names; it
// runs on the loop's clock at `speed`, its clip's animation events are sent to the object's
// scripts as its time passes them, and its normalized time is the time played over its clip's
// length (a state with no clip of its name plays a blank placeholder clip of length 0 and counts as
// finished). Other parameters are kept as set.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public class RuntimeAnimatorController : Object
    {
        private readonly AnimationClip[] clips;

        // Stand-in only: a controller is made from its clips (the engine loads it as an asset).
        public RuntimeAnimatorController(string name, params AnimationClip[] clips)
        {
            this.name = name;
            this.clips = clips ?? new AnimationClip[0];
        }

        public AnimationClip[] animationClips
        {
            get { return (AnimationClip[])clips.Clone(); }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;

        internal AnimatorStateInfo(string stateName, float normalizedTime, float length, float speed, bool loop)
        {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
            this.length = length;
            this.speed = speed;
            this.loop = loop;
        }

        public float normalizedTime { get; }
        public float length { get; }
        public float speed { get; }
        public bool loop { get; }

        public int shortNameHash
        {
            get { return Animator.StringToHash(stateName ?? ""); }
        }

        public int fullPathHash
        {
            get { return Animator.StringToHash("Base Layer." + (stateName ?? "")); }
        }

        public bool IsName(string name)
        {
            return name == stateName || name == "Base Layer." + stateName;
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip)
        {
            this.clip = clip;
            weight = 1f;
        }

        public AnimationClip clip { get; }
        public float weight { get; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private readonly Dictionary<string, AnimationClip> placeholders = new Dictionary<string, AnimationClip>();
        private RuntimeAnimatorController controller;
        private string stateName;
        private float played;
        private float lastClock = -1f;

        public float speed { get; set; } = 1f;
        public AnimatorCullingMode cullingMode { get; set; }

        public Animator()
        {
            EngineLoop.LateFrame += Tick;
        }

        // Each frame the state plays on, so its clip's events fire on time.
        private void Tick()
        {
            if (destroyed) EngineLoop.LateFrame -= Tick;
            else if (controller != null) Advance();
        }
        public bool applyRootMotion { get; set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                stateName = null;
                played = 0f;
            }
        }

        public bool isInitialized
        {
            get { return isActiveAndEnabled; }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Advance();
            this.stateName = stateName;
            var length = CurrentClip == null ? 0f : CurrentClip.length;
            played = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * length;
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            foreach (var clip in Clips())
                if (StringToHash(clip.name) == stateNameHash) Play(clip.name, layer, normalizedTime);
        }

        // Steps the animator by that many seconds at its speed, as the engine does for a manual update.
        public void Update(float deltaTime)
        {
            Advance();
            played += deltaTime * speed;
        }

        // With no transitions to take, a trigger plays the state of its name from its start.
        public void SetTrigger(string name) { Play(name, 0, 0f); }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return Get(name, false); }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return Get(name, 0); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            var clip = CurrentClip;
            var length = clip == null ? 0f : clip.length;
            var normalized = length <= 0f ? 1f : played / length;
            return new AnimatorStateInfo(CurrentState, normalized, length, speed, clip != null && clip.isLooping);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var clip = CurrentClip;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(clip) };
        }

        // Engine's hash of a state or parameter name: CRC-32 of its characters.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (var b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (var i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        private T Get<T>(string name, T fallback)
        {
            object value;
            return parameters.TryGetValue(name, out value) && value is T typed ? typed : fallback;
        }

        private AnimationClip[] Clips()
        {
            return controller == null ? new AnimationClip[0] : controller.animationClips;
        }

        private string CurrentState
        {
            get
            {
                if (stateName != null) return stateName;
                var clips = Clips();
                return clips.Length > 0 ? clips[0].name : "";
            }
        }

        private AnimationClip CurrentClip
        {
            get
            {
                foreach (var clip in Clips())
                    if (clip != null && clip.name == CurrentState) return clip;
                AnimationClip blank;
                if (!placeholders.TryGetValue(CurrentState, out blank))
                    placeholders[CurrentState] = blank = new AnimationClip { name = CurrentState };
                return blank;
            }
        }

        // Sends the current clip's events whose time lies in the span just played (from its start on)
        // to the scripts of this object, each with the event.
        private void SendEvents(float from, float to)
        {
            foreach (var e in CurrentClip.events)
                if ((e.time > from || (from == 0f && e.time == 0f)) && e.time <= to)
                    gameObject.SendMessage(e.functionName, e, SendMessageOptions.DontRequireReceiver);
        }

        // Adds the loop time passed since the last look, at the current speed, while enabled.
        private void Advance()
        {
            var now = Time.time;
            var before = played;
            if (lastClock >= 0f && isActiveAndEnabled) played += (now - lastClock) * speed;
            lastClock = now;
            if (played > before) SendEvents(before, played);
        }
    }
}
