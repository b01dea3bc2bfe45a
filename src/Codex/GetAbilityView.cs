/*
 * Shows an ability's icon and name. OnAnimationEnd returns a chain that runs each time the
 * trigger's start stream fires. The chain loads sound 223 and plays it, slides the view left by
 * its own width over 0.5 s with OutQuad easing, waits 1 s, and destroys the object.
 */
using System;
using Datapool.Staticdata;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using UniRx.Triggers;

namespace Codex
{
    public class GetAbilityView : Object2D
    {
        private const int SE_ID = 223;

        [SerializeField] private Image abilityIcon;
        [SerializeField] private Text abilityName;

        public void SetView(Ability ability)
        {
            abilityIcon.sprite = ability.ActionSprite();
            abilityName.text = ability.name;
        }

        public IObservable<Unit> OnAnimationEnd()
        {
            // SafeAddComponent supplies the trigger, and the chain starts only when a subscriber
            // arrives.
            return gameObject
                .SafeAddComponent<ObservableEventTrigger>()
                .StartAsObservable()
                .SelectMany(_ => SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID))
                .SelectMany(_ =>
                {
                    SingletonBase<SePlayer>.Instance.Play(SE_ID);

                    var seqA = DOTween.Sequence();
                    // The view moves left by its own width. For example, at x 0 with width 300 it
                    // ends at -300.
                    seqA.Append(rect.DOAnchorPosX(rect.anchoredPosition.x + -rect.sizeDelta.x, 0.5f).SetEase(Ease.OutQuad));
                    seqA.AppendInterval(1.0f);

                    // The destroy runs when the sequence completes, after the slide and the 1 s
                    // pause.
                    return seqA
                        .onCompleteAsObservable()
                        .ForEachAsync(tween => { GameObjectExtensions.Destroy(gameObject); });
                });
        }
    }
}
