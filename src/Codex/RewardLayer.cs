/*
 * Reward list layer. ShowAnimation runs a coroutine that adds one reward cell per item to the
 * scroll view every 0.1 seconds, keeping the view scrolled to the bottom. It then waits 2.2
 * seconds and lets the scroll view receive raycasts. The next button is hidden at Start;
 * nextButtonClick shows it and emits its first tap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    public class RewardLayer : Object2D
    {
		[SerializeField]
		private Button nextButton;

		[SerializeField]
		GameObject rewardItemRes;

		[SerializeField]
		CustomScrollView scrollView;

		protected override IEnumerator Start() {
			nextButton.gameObject.SetActive (false);
			yield break;
		}

		public IObservable<Unit> ShowAnimation(List<BattleRewardData> rewardItems){
			// FromCoroutine starts AnimCore on each subscription. Five items take 0.5 seconds plus
			// 2.2, about 2.7 seconds, before completion.
			return Observable.FromCoroutine(()=>
				AnimCore (rewardItems)
			);
		}

		private IEnumerator AnimCore(List<BattleRewardData> items){
			foreach (var item in items) {
				var battleReward = scrollView.AddCell (rewardItemRes).GetComponent<BattleRewardObject> ();
				battleReward.SetReward (item);
				// A normalized position of 0 is the bottom, so the scroll stays at the bottom as
				// cells are added.
				scrollView.scrollRect.verticalNormalizedPosition = 0;
				yield return new WaitForSeconds (0.1f);
			}
			yield return new WaitForSeconds (2.2f);
			scrollView.GetComponent<CanvasGroup>().blocksRaycasts = true;
		}
		public IObservable<Unit> nextButtonClick(){
			nextButton.gameObject.SetActive (true);
			return nextButton.OnClickAsObservable ().FirstOrDefault ();
		}
    }
}
