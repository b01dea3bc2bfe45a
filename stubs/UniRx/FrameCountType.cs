// Stand-in for UniRx.FrameCountType: which point of the frame a frame-based operator counts at.
namespace UniRx
{
    public enum FrameCountType
    {
        Update,
        FixedUpdate,
        EndOfFrame
    }
}
