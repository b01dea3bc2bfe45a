// Stand-in for the engine's legacy UnityEngine.Animation component: plays one clip at a time
// on the loop's clock; it is playing until the clip's length has passed (or forever if the
// clip loops).
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private AnimationClip current;
        private float startedAt;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                if (current == null || !isActiveAndEnabled) return false;
                return current.isLooping || Time.time - startedAt < current.length;
            }
        }

        public bool Play()
        {
            if (clip == null) return false;
            current = clip;
            startedAt = Time.time;
            return true;
        }

        public void Stop()
        {
            current = null;
        }
    }
}
