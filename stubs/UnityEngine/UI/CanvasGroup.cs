// Stand-in for the engine's UnityEngine.CanvasGroup: alpha and input switches for a subtree.
// AllowsInput walks the enclosing groups, as the engine does when deciding what takes a tap.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        private float groupAlpha = 1f;

        public float alpha
        {
            get { return groupAlpha; }
            set { groupAlpha = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        // False when an enabled group on the object or above it is not interactable (or, when
        // asked, does not block raycasts), stopping at a group that ignores its parents.
        internal static bool AllowsInput(Transform from, bool needRaycasts)
        {
            for (var t = from; t != null; t = t.parent)
            {
                var stop = false;
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!group.interactable || (needRaycasts && !group.blocksRaycasts)) return false;
                    if (group.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }
    }
}
