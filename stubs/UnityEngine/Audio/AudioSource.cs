// Stand-in for the engine's UnityEngine.AudioSource and AudioListener. Nothing is heard: a
// played clip runs on the loop's unscaled clock for its length (or forever when looping; a
// delayed play counts as playing from the call), and `time` is how far into the clip it is.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool playing;
        private float startedAt;
        private float offset;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }

        public bool isPlaying
        {
            get { return playing && (loop || Elapsed() < Length); }
        }

        public float time
        {
            get
            {
                if (!playing) return offset;
                var elapsed = Mathf.Max(0f, Elapsed());
                if (Length <= 0f) return 0f;
                return loop ? elapsed % Length : Mathf.Min(elapsed, Length);
            }
            set
            {
                offset = Mathf.Max(0f, value);
                if (playing) startedAt = Now;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            playing = true;
            startedAt = Now + Mathf.Max(0f, delay);
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
        }

        public void Stop()
        {
            playing = false;
            offset = 0f;
        }

        public void Pause()
        {
            if (!playing) return;
            offset = time;
            playing = false;
        }

        public void UnPause()
        {
            if (playing || clip == null) return;
            playing = true;
            startedAt = Now;
        }

        private float Length
        {
            get { return clip == null ? 0f : clip.length; }
        }

        private static float Now
        {
            get { return Time.unscaledTime; }
        }

        // Seconds into the clip, counting the start offset; negative while a delay runs.
        private float Elapsed()
        {
            return (Now - startedAt) * pitch + offset;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
