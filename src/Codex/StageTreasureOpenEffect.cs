/*
 * Fills a treasure-open effect with one reward's box sprite, reward sprite, material and count
 * text, then starts it by enabling the animator. PlayEffect returns an observable for the end of
 * that animation.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System;
using DG.Tweening;
using UniRx;

namespace Codex
{
    public class StageTreasureOpenEffect : Object2D
    {
        [SerializeField]
        UnityEngine.UI.Image reward;

        [SerializeField]
        UnityEngine.UI.Image boxImage;
        [SerializeField]
        UnityEngine.UI.Text treasureNum;

        [SerializeField]
        UnityAnimationBase _animeBase;

        public IObservable<UniRx.Unit> PlayEffect(Datapool.Staticdata.CodexRewardData rewardData)
        {
            boxImage.sprite = rewardData.TreasureBox(true);
            reward.sprite = rewardData.Sprite();
            reward.material = rewardData.Material();

            treasureNum.enabled = true;
            treasureNum.text = rewardData.NumStr();

            _animeBase.animator.enabled = true;

            return onAnimationComplete();
        }

        IObservable<UniRx.Unit> onAnimationComplete()
        {
            // FirstOrDefault ends the stream after the first end notification, so a caller waiting
            // on it resumes exactly once.
            return _animeBase.onEndAnimation()
                .AsUnitObservable()
                .FirstOrDefault();
        }
    }
}
