/*
 * Enumerates three transform choices for moving: FollowParent, Origin, DoNothing.
 */
namespace Unity.Linq
{
    public enum TransformMoveType
    {
        FollowParent,
        Origin,
        DoNothing
    }
}
