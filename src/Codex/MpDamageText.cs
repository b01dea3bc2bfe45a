/*
 * Shows an MP loss as "-N", waits half a second, eases the text up to anchored Y 100 over one
 * second, then destroys itself.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using UniRx;
using Unity.Linq;
using TMPro;

namespace Codex
{   
    public class MpDamageText : Object2D
    {
        [SerializeField] private TextMeshProUGUI damageText;
        private bool damageSet;

        public void SetMpDamage(int damage)
        {
            // Set first so a later Start does not begin a second tween or overwrite the text.
            damageSet = true;
            damageText.text = $"-{damage}";
            rect.DOAnchorPosY(100, 1).SetDelay(0.5f).SetEase(Ease.InQuad)
                .onCompleteAsObservable()
                .Subscribe(_ => 
                {
                    gameObject.Destroy();
                }).AddTo(gameObject);
        }

        protected override IEnumerator Start()
        {
            // Shows a fixed value of 5 when the object starts, unless a damage value was already set.
            if (!damageSet)
                SetMpDamage(5);
            yield break;
        }
    }
}
