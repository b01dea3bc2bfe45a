/*
 * Slides a fame panel in from a position 1136 units right of its layout spot, then counts the
 * gained fame up from zero. FameAnimation first writes the next-fame label, then slides for 0.5 s.
 * After a further 0.5 s delay it tweens the count over 0.5 s, and finally writes the exact value.
 * Start moves three labels to fixed y positions when the app is not the JP build.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;

namespace Codex
{
    public class FameLayer : Object2D
    {
        [SerializeField] private Text nextFameAtExp;
        [SerializeField] private Text getFameText;
        [SerializeField] private Text pointText;

        private Vector2 anchorPos;

        protected override void Awake()
        {
            anchorPos = rect.anchoredPosition;
            rect.SetAnchoredPosX(rect.anchoredPosition.x + 1136f);
        }

        protected override IEnumerator Start()
        {

            if (!ApplicationManager.IsJpApp)
            {
                getFameText.rectTransform.SetAnchoredPosY(193);
                nextFameAtExp.rectTransform.SetAnchoredPosY(202);
                pointText.rectTransform.SetAnchoredPosY(202);
            }

            yield break;
        }

        public IObservable<Unit> AnimAsync(ResultPlayerChanges result)
        {
            return Observable.FromCoroutine(() => FameAnimation(result));
        }

        IEnumerator FameAnimation(ResultPlayerChanges playerChange)
        {
            getFameText.text = "0";
            var remainExp = playerChange.RemainExp();
            // Shows 0 remaining instead of RemainExp when the player ranked up.
            nextFameAtExp.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_C_04) +
                                 (!playerChange.IsRankup() ? remainExp.ToString() : "0");
            var slideAction = LeanTween.move(rect, anchorPos, 0.5f);
            yield return slideAction.OnCompleteAsync().StartAsCoroutine();
            rect.SetAnchoredPosX(anchorPos.x);
            // The count tween starts 0.5 s after the slide has finished.
            var fameAction = LeanTween.value(gameObject, 0, playerChange.getexp, 0.5f).setDelay(0.5f);
            fameAction.setOnUpdate((float value) => getFameText.text = ((int) value).ToString());
            yield return fameAction.OnCompleteAsync().StartAsCoroutine();
            getFameText.text = playerChange.getexp.ToString();

        }

    }
}
