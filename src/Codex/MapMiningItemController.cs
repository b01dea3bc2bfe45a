using System;
using System.Collections;
using System.Collections.Generic;
using Datapool.Staticdata;
using DG.Tweening;
using UniRx;
using Unity.Linq;
using UnityEngine;

namespace Codex
{
	/// <summary>
	/// Shows what a mined treasure spot gave: one cell per reward, popping in one after another.
	/// ShowEndAsObservable completes once the last one has been shown (also for a late
	/// subscriber).
	/// </summary>
	public class MapMiningItemController : MonoBehaviour, ISpriteUser
	{
		[SerializeField]
		private GameObject itemContainer;
		[SerializeField]
		private RewardDialogCell itemCellPrefab;
		[SerializeField]
		private float popTime = 0.3f;
		/// <summary>Pause after each item; with popTime it stays under the 1.3 s per item the map waits at most.</summary>
		[SerializeField]
		private float itemInterval = 0.8f;

		private readonly List<GameObject> cells = new List<GameObject>();
		private readonly AsyncSubject<Unit> showEnd = new AsyncSubject<Unit>();

		public IObservable<Unit> SetupAsync(CodexRewardData[] rewards)
		{
			return Observable.FromCoroutine(() => SetupCore(rewards));
		}

		private IEnumerator SetupCore(CodexRewardData[] rewards)
		{
			foreach (var reward in rewards)
			{
				var sheet = reward.Tpsheet();
				if (!string.IsNullOrEmpty(sheet))
				{
					yield return SpriteLoader.LoadSpriteSheet(sheet, this).StartAsCoroutine();
				}
				var cell = itemContainer.Add(itemCellPrefab.gameObject);
				cell.GetComponent<RewardDialogCell>().SetReward(reward);
				cell.SetActive(false);
				cells.Add(cell);
			}
		}

		public IObservable<Unit> StartAnimationAsync()
		{
			return Observable.FromCoroutine(AnimationCore);
		}

		private IEnumerator AnimationCore()
		{
			foreach (var cell in cells)
			{
				cell.SetActive(true);
				cell.transform.localScale = Vector3.zero;
				yield return cell.transform.DOScale(1f, popTime).SetEase(Ease.OutBack).WaitForCompletion();
				yield return new WaitForSeconds(itemInterval);
			}
			showEnd.OnNext(Unit.Default);
			showEnd.OnCompleted();
		}

		public IObservable<Unit> ShowEndAsObservable()
		{
			return showEnd.AsObservable();
		}
	}
}
