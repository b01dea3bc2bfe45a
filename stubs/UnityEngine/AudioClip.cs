// Stand-in for the engine's UnityEngine.AudioClip: a named, silent placeholder with a length and load state.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
        public bool preloadAudioData { get; internal set; } = true;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Unloaded;

        public bool LoadAudioData()
        {
            loadState = AudioDataLoadState.Loaded;
            return true;
        }

        internal static AudioClip Placeholder(string name) => new AudioClip { name = name, loadState = AudioDataLoadState.Loaded };
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
}
