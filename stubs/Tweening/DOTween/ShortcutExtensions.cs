// Stand-in for DOTween's shortcut extensions (DG.Tweening): the DO* calls the game makes on
// transforms and materials (the UI ones are in ShortcutExtensionsUI.cs). Each makes a tween whose
// target is the receiver, so DOKill and DOTween.Kill(target) find it.
using System;
using Stubs.Tweening;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        internal static Tweener On<T>(object target, Func<T> get, Action<T> set, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T> lateEnd = null) =>
            new ValueTweener<T>(get, set, end, duration, lerp, add, lateEnd).SetTarget(target);

        internal static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration) =>
            On(target, get, set, end, duration, Lerp.Float, Lerp.AddFloat);

        static Tweener Vec2(object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float duration, bool snapping = false) =>
            On(target, get, snapping ? (v => set(new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)))) : set,
                end, duration, Lerp.Vector2, Lerp.AddVector2);

        static Tweener Vec3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping = false) =>
            On(target, get, snapping ? (v => set(new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)))) : set,
                end, duration, Lerp.Vector3, Lerp.AddVector3);

        // Transform

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Vec3(t, () => t.position, v => t.position = v, endValue, duration, snapping);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Vec3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            Float(t, () => t.localPosition.x, x => t.localPosition = new Vector3(Snap(x, snapping), t.localPosition.y, t.localPosition.z), endValue, duration);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Float(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, Snap(y, snapping), t.localPosition.z), endValue, duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Vec3(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotateQuaternion(this Transform t, Quaternion endValue, float duration) =>
            On(t, () => t.rotation, q => t.rotation = q, endValue, duration, Lerp.Rotation, Lerp.AddRotation);

        public static Tweener DOLookAt(this Transform t, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None) =>
            On(t, () => t.rotation, q => t.rotation = q, t.rotation, duration, Lerp.Rotation, null,
                () => Quaternion.LookRotation(Constrain(towards - t.position, axisConstraint)));

        // Shakes the local position around where it was, with vibrato shakes a second, the strength
        // fading out towards the end; it ends where it started. A float strength shakes x and y.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f,
            int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) =>
            t.DOShakePosition(duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut);

        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength,
            int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            var random = new System.Random();
            var offsets = new Vector3[count + 1];
            for (int i = 0; i < count; i++)
            {
                float fade = fadeOut ? 1f - (float)i / count : 1f;
                // Each axis gets its own uniform random offset between minus and plus its
                // strength, and the randomness argument is never read. DOTween instead picks each
                // shake's direction by an angle that randomness bounds.
                offsets[i] = new Vector3(strength.x * Signed(random), strength.y * Signed(random), strength.z * Signed(random)) * fade;
            }
            offsets[count] = Vector3.zero;
            Func<Vector3, Vector3, float, Vector3> shake = (start, end, e) =>
            {
                float p = Mathf.Clamp01(e) * count;
                int i = Math.Min((int)p, count - 1);
                return start + Lerp.Vector3(offsets[i], offsets[i + 1], p - i);
            };
            var tween = On(t, () => t.localPosition,
                snapping ? (v => t.localPosition = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z))) : (Action<Vector3>)(v => t.localPosition = v),
                Vector3.zero, duration, shake, Lerp.AddVector3);
            return tween.SetRelative();
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            Vec2(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration, snapping);

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            Float(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(Snap(x, snapping), t.anchoredPosition.y), endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            Float(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, Snap(y, snapping)), endValue, duration);

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            Vec2(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration, snapping);

        // Material

        public static Tweener DOFloat(this Material material, float endValue, string property, float duration) =>
            Float(material, () => material.GetFloat(property), f => material.SetFloat(property, f), endValue, duration);

        public static Tweener DOOffset(this Material material, Vector2 endValue, string property, float duration) =>
            Vec2(material, () => material.GetTextureOffset(property), v => material.SetTextureOffset(property, v), endValue, duration);

        static float Snap(float v, bool snapping) => snapping ? Mathf.Round(v) : v;

        static float Signed(System.Random random) => (float)(random.NextDouble() * 2.0 - 1.0);

        static Vector3 Constrain(Vector3 direction, AxisConstraint axis)
        {
            if (axis == AxisConstraint.X) direction.x = 0f;
            else if (axis == AxisConstraint.Y) direction.y = 0f;
            else if (axis == AxisConstraint.Z) direction.z = 0f;
            return direction;
        }
    }
}
