/*
 * Shows how much experience each guardian earned on a result screen. SlideInAnim must run first:
 * it gathers the ResultGuardianGetExpView children under verticalLayout, stores the guardian
 * array, loads the prefabs the run needs, fills each child and slides the layer into place.
 * StartAnim then uses those fields to run every child's earn animation in parallel, waits for all
 * of them plus half a second, and sets isAnimationEnd. Skip reads that flag. Both public
 * animations return UniRx observables built with FromCoroutine, so a coroutine starts only when
 * the observable is subscribed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Datapool.Staticdata;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using CancellationToken = UniRx.CancellationToken;

namespace Codex
{
    public class ExpLayer : Object2D
    {
        [SerializeField] private Image expBonusIamge;
        [SerializeField] private GameObject extraItemRes;
        [SerializeField] private ResultPlayerGuardianData[] guardians;
        [SerializeField] private GameObject verticalLayout;

        private class PlayerInfo
        {
            private GameObject player;
            private int exp;
        }

        private Vector2 anchorPos;

        //Result アニメーションが終了したか状態を共有
        private bool isAnimationEnd = false;

        private ResultGuardianGetExpView[] children;
        private GameObject levelUpRes;
        private GameObject abilityRes;

        /// <summary>
        /// Stores the layout position as the slide-in target, then moves the layer 1136 units to
        /// the right of it so the slide-in has an off-position start.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            anchorPos = rect.anchoredPosition;
            rect.SetAnchoredPosX(rect.anchoredPosition.x + 1136f);
        }

        /// <summary>
        /// Cancels every running LeanTween tween, not only this layer's, and passes true so
        /// completion callbacks still run. Returns whether AnimationCore has reached its end.
        /// </summary>
        public bool Skip()
        {
            LeanTween.cancelAll(true);
            return isAnimationEnd;
        }

        public IObservable<Unit> StartAnim(ResultGuardianData guardianData)
        {
            return Observable.FromCoroutine(() => AnimationCore(guardianData));
        }

        public IObservable<Unit> SlideInAnim(ResultGuardianData guardianData)
        {
            return Observable.FromCoroutine(() => SlideInAnimCore(guardianData));
        }

        IEnumerator SlideInAnimCore(ResultGuardianData guardianData)
        {
            children = verticalLayout.Children().OfComponent<ResultGuardianGetExpView>().ToArray();

            guardians = guardianData.guardians;

            // The loaded ExtraItem prefab is kept in the field, which AnimationCore passes on.
            extraItemRes = null;
            if (guardianData.IsExtraBonusGuardian())
            {
                yield return AssetLoader.loadPrefab("ExtraItem").StartAsCoroutine(result =>
                {
                    extraItemRes = result;
                });
            }

            if (guardianData.IsLevelupGuardian())
            {
                yield return AssetLoader.loadPrefab("LevelUp").StartAsCoroutine(result =>
                {
                    levelUpRes = result;
                });
            }

            yield return AssetLoader.loadPrefab("GetAbilityView").StartAsCoroutine(result =>
            {
                abilityRes = result;
            });

            // Indexes children with the guardian index, so verticalLayout needs at least as many
            // views as there are guardians. For example, expmag 150 gives each view a multiplier
            // of 1.5 and a bonus flag of true.
            for (var i = 0; i < guardians.Length; i++)
            {
                var child = children[i];
                child.Set(guardians[i], guardianData.ExpBonusMag(), guardianData.IsExpBonus());
            }


            var action = LeanTween.move(rect, anchorPos, 0.5f);
            yield return action.OnCompleteAsync().StartAsCoroutine();

            // Sets the exact target x once the tween finishes.
            rect.SetAnchoredPosX(anchorPos.x);

        }

        /// <summary>
        /// Select is lazy, so each child's ExperienceShitaji call runs only when the caller
        /// enumerates the result.
        /// </summary>
        public IEnumerable<GameObject> ExperienceBonusSitaji()
        {
            expBonusIamge.enabled = true;

            return children.Select(e => e.ExperienceShitaji());
        }

        /// <summary>
        /// Depends on guardians, children and the prefab fields that SlideInAnimCore set.
        /// </summary>
        protected IEnumerator AnimationCore(ResultGuardianData guardianData)
        {
            var expList = new List<IObservable<Unit>>();
            for (var i = 0; i < guardians.Length; i++)
            {
                var child = children[i];
                expList.Add(child.StartExpEarnAnimationAsync(extraItemRes, levelUpRes, abilityRes));
            }

            yield return Observable.WhenAll(expList).StartAsCoroutine();

            yield return new WaitForSeconds(0.5f);
            isAnimationEnd = true; //アニメーション終了
        }

        /// <summary>
        /// Clears the prefab references before the base teardown runs.
        /// </summary>
        protected override void OnDestroy()
        {
            levelUpRes = null;
            abilityRes = null;
            base.OnDestroy();
        }
    }
}
