/*
 * Shows a logo and, when moved on, asks ScreenManager for the QUIT screen. Its data request,
 * pre-initialization and slide animations all do nothing, so the screen appears and disappears
 * without transitions.
 */
using Datapool.Staticdata;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Unity.Linq;
using Codex.Define;
using System;

namespace Codex
{
    public class AppStartScreen : ScreenBase
    {
        [SerializeField]
        private Image daltalorLogo;
        [SerializeField]
        private GameObject tipsLoading;
        [SerializeField]
        private float animationTime = 2f;


        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
        /// <summary>
        /// Returns a single Unit at once, so ScreenManager's transition goes ahead without
        /// animating the canvas group; the show variant below does the same.
        /// </summary>
        protected override IObservable<Unit> SlideHideAnimationAsync(float time, CanvasGroup canvasGroup)
        {
            return Observable.Return(Unit.Default);
        }
        protected override IObservable<Unit> SlideShowAnimationAsync(float time, CanvasGroup canvasGroup)
        {
            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// Takes an unused Unit so it can be passed as a method group to UniRx operators over Unit
        /// streams; it returns true while the primary mouse button is held.
        /// </summary>
        private static bool IsTouching(Unit _)
        {
            return Input.GetMouseButton(0);
        }

        /// <summary>
        /// Hides the logo right after requesting the QUIT screen; the transition subscription is
        /// tied to this GameObject's lifetime.
        /// </summary>
        private void GoToNextScreen(Unit _)
        {
            SingletonBase<ScreenManager>.Instance.SetNextScreen((int)SCREEN_INDEX.QUIT).Subscribe().AddTo(gameObject);
            daltalorLogo.enabled = false;
        }

        private void SetLogoColor(Color color)
        {
            daltalorLogo.color = color;
        }
    }
}
