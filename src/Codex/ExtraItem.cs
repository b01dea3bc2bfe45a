/*
 * Shows a reward item icon. It first loads the reward's sprite sheet in a coroutine, then sets the
 * sprite and material and activates the object and its animator. OnEndAnime signals completion
 * through an AsyncSubject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Datapool.Staticdata;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using UnityEngine.UI.Extensions;
using CancellationToken = UniRx.CancellationToken;

namespace Codex
{
    public class ExtraItem : Object2D
    {
        [SerializeField] private Image itemImage;
        [SerializeField] private Animator myAnime;

        /// <summary>
        /// An AsyncSubject gives its last value to subscribers only on completion, including
        /// subscribers that arrive after OnEndAnime.
        /// </summary>
        private AsyncSubject<Unit> subject = new AsyncSubject<Unit>();

        public void SetItemInCoroutine(CodexRewardData reward)
        {
            Observable
                .FromCoroutine(() => SetItem(reward))
                .Subscribe()
                .AddTo(gameObject);
        }

        IEnumerator SetItem(CodexRewardData reward)
        {
            yield return SpriteLoader.LoadSpriteSheet(reward.Tpsheet(), this)
                .StartAsCoroutine();

            itemImage.sprite = reward.Sprite();
            itemImage.material = reward.Material();

            // The object is made active only after the sprite sheet has loaded and the image is
            // set.
            gameObject.SetActive(true);
            myAnime.enabled = true;
        }

        public IObservable<Unit> onCompleteAsObservable()
        {
            return subject.AsObservable();
        }

        void OnEndAnime()
        {
            subject.OnNext(Unit.Default);
            subject.OnCompleted();
        }

        /// <summary>
        /// Completing here lets waiting subscribers finish, with no value if OnEndAnime never ran.
        /// After that the subject is null, so a later onCompleteAsObservable call would fail.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            subject.OnCompleted();
            subject = null;
        }
    }
}
