using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    /// <summary>Helpers the battle effects and the command layer use on their UI parts.</summary>
    public static class BattleUIExtensions
    {
        /// <summary>Moves the part along z in its parent's space (depth of a particle anchor), keeping x and y.</summary>
        public static RectTransform SetPositionZ(this RectTransform self, float z)
        {
            var pos = self.localPosition;
            pos.z = z;
            self.localPosition = pos;
            return self;
        }

        /// <summary>Shows the sprite on the part's Image at the sprite's own size.</summary>
        public static RectTransform SetImage(this RectTransform self, Sprite sprite)
        {
            var image = self.GetComponent<Image>();
            if (image != null)
            {
                image.sprite = sprite;
                if (sprite != null)
                    image.SetNativeSize();
            }
            return self;
        }

        /// <summary>True when there is no coroutine (it was never started or its slot was cleared).</summary>
        public static bool IsNull(this Coroutine self)
        {
            return self == null;
        }
    }
}
