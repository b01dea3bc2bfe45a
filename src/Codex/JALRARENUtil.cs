using System.Collections;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace Codex
{
    /// <summary>Small battle-screen tween helpers.</summary>
    public static class JALRARENUtil
    {
        /// <summary>
        /// Tweens a transform to a position and rotation over duration with the given ease, as a
        /// coroutine that ends when both tweens have finished; null when there is no transform.
        /// </summary>
        public static Coroutine DOTweenTransProcessing(Transform target, Vector3 position, Quaternion rotation, float duration, Ease ease)
        {
            if (target == null)
                return null;
            return MainThreadDispatcher.StartCoroutine(TweenTransform(target, position, rotation, duration, ease));
        }

        static IEnumerator TweenTransform(Transform target, Vector3 position, Quaternion rotation, float duration, Ease ease)
        {
            var move = target.DOMove(position, duration).SetEase(ease);
            var rotate = target.DORotateQuaternion(rotation, duration).SetEase(ease);
            yield return move.WaitForCompletion();
            yield return rotate.WaitForCompletion();
        }
    }
}
