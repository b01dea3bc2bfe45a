// Stand-in for the engine's UnityEngine.Handheld: vibration (printed) and the movie-player enums.
namespace UnityEngine
{
    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("Handheld.Vibrate");
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }
}
