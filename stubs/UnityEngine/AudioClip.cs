// Stand-in for the engine's UnityEngine.AudioClip: a named, silent placeholder with a length and load state.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
        public int samples => (int)(length * frequency);
        public int channels { get; internal set; } = 2;
        public int frequency { get; internal set; } = 44100;
        public bool preloadAudioData { get; internal set; } = true;
        public bool loadInBackground { get; internal set; }
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Unloaded;

        public bool LoadAudioData()
        {
            loadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            loadState = AudioDataLoadState.Unloaded;
            return true;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency, channels = channels, frequency = frequency, loadState = AudioDataLoadState.Loaded };

        internal static AudioClip Placeholder(string name) => new AudioClip { name = name, loadState = AudioDataLoadState.Loaded };
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
}
