// Stand-in for DOTween's UI module (DG.Tweening): the DO* calls the game makes on UI graphics,
// images, canvas groups and scroll rects; each tween's target is the receiver.
using Stubs.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            Float(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration);

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            On(g, () => g.color, c => g.color = c, endValue, duration, Lerp.Color, Lerp.AddColor);

        public static Tweener DOFillAmount(this Image image, float endValue, float duration) =>
            Float(image, () => image.fillAmount, f => image.fillAmount = f, Mathf.Clamp01(endValue), duration);

        public static Tweener DOFade(this CanvasGroup group, float endValue, float duration) =>
            Float(group, () => group.alpha, a => group.alpha = a, endValue, duration);

        public static Tweener DOVerticalNormalizedPos(this ScrollRect scroll, float endValue, float duration, bool snapping = false) =>
            Float(scroll, () => scroll.verticalNormalizedPosition, p => scroll.verticalNormalizedPosition = p, endValue, duration);
    }
}
