/*
 * Drives a repeating left or right nudge of a UI arrow as a scroll hint.
 * StartScrollGuidanceAnimation runs a UniRx timer that fires at once and then every
 * MoveAnimationInterval seconds, and each tick starts a LeanTween ping-pong move offset from the
 * arrow's current position. The subscription lives in a CompositeDisposable, which
 * EndScrollGuidanceAnimation and OnDestroy dispose.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace Codex
{
    public class QuestScrollArrowAnimation : MonoBehaviour
    {
        [SerializeField] private bool IsRightSideArrow;
        [SerializeField] private float MoveDuration;
        [SerializeField] private float MoveDistance;
        [SerializeField] private int MoveTimes;
        [SerializeField] private float MoveAnimationInterval;

        private RectTransform rectTransform;
        private CompositeDisposable animationDisposable = new CompositeDisposable();

        void Start()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// 左右に矢印を動かすアニメーションを開始する
        /// </summary>
        public void StartScrollGuidanceAnimation()
        {
            // Ending first drops any running timer, so repeated starts never stack timers.
            EndScrollGuidanceAnimation();

            // For example, MoveDistance 10 gives +10 on the right arrow and -10 on the left.
            var toMoveX = IsRightSideArrow ? MoveDistance : -MoveDistance;
            // End disposes the CompositeDisposable and nulls it, and a disposed one cannot hold
            // new subscriptions, so a fresh one is made here.
            if (animationDisposable == null)
            {
                animationDisposable = new CompositeDisposable();
            }
            Observable.Timer(TimeSpan.FromSeconds(0d), TimeSpan.FromSeconds(MoveAnimationInterval))
                        .Subscribe(_ =>
                        {
                            // Ticks that come before Start has cached the RectTransform do
                            // nothing.
                            if (rectTransform != null)
                            {
                                var moveToX = rectTransform.anchoredPosition;
                                moveToX = new Vector2(rectTransform.anchoredPosition.x + toMoveX, rectTransform.anchoredPosition.y);
                                LeanTween.move(rectTransform, moveToX, MoveDuration).setLoopPingPong(MoveTimes);
                            }
                        }
                        )
                        .AddTo(animationDisposable);
        }

        /// <summary>
        /// 左右に矢印を動かすアニメーションを終了する
        /// </summary>
        public void EndScrollGuidanceAnimation()
        {
            if (animationDisposable != null)
            {
                // Disposing stops the timer, so no further tweens are started.
                animationDisposable.Dispose();
                animationDisposable = null;
            }
        }

        /// <summary>
        /// コンポーネントが削除された時
        /// </summary>
        void OnDestroy()
        {
            EndScrollGuidanceAnimation();
        }
    }
}
