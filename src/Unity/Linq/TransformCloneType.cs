/*
 * Enumerates four transform choices for cloning: KeepOriginal, FollowParent, Origin, DoNothing.
 */
namespace Unity.Linq
{
    public enum TransformCloneType
    {
        KeepOriginal,
        FollowParent,
        Origin,
        DoNothing
    }
}
