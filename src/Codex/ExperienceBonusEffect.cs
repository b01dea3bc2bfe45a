/*
 * Shows the experience bonus multiplier as localized text. Once sound effect 225 has loaded, it
 * starts the animator and plays that sound. It also exposes the end of the animation as an
 * observable that destroys the object.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using UniRx;

namespace Codex
{
    public class ExperienceBonusEffect : Object2D
    {
        private const int SE_ID = 225;

        [SerializeField] private UnityAnimationBase anim;
        [SerializeField] private Text expBonusText;

        public void SetBonusMag(float variant)
        {
            expBonusText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_D_05, variant);

            // AddTo ties the load subscription to this object, so the callback does not run after
            // the object is destroyed.
            SingletonBase<SePlayer>.Instance
                .LoadAsync(SE_ID, false)
                .Subscribe(_ =>
                {
                    anim.animator.enabled = true;
                    SingletonBase<SePlayer>.Instance.Play(SE_ID);
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// FirstOrDefault keeps only the first end event. The Destroy in Do runs only if someone
        /// subscribes.
        /// </summary>
        public IObservable<Unit> onAnimationComplete()
        {
            return anim
                .onEndAnimation()
                .AsUnitObservable()
                .FirstOrDefault()
                .Do(_ => { GameObjectExtensions.Destroy(this.gameObject); });
        }
    }
}
