/*
 * Shows one guardian home's guardians, taken from a GuardianPictureBookInfo argument. It loads
 * their icon thumbnails, fills the area name and the now and max texts, then builds one cell per
 * guardian in bookId order. It waits for every cell to finish building before it wires up clicks.
 * A click pushes screen 14 with the guardians that are owned or met, plus the clicked guardian's
 * position in that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine.ScreenManagement;
using DG.Tweening;
using GameParameter;
using Datapool;
using Datapool.Staticdata;
using Codex.Book;
namespace Codex {
	public class GuardianPictureBookScreen : ScreenBase {
		[SerializeField]
		private GameObject pbGuardianCellRes;
		[SerializeField]
		private GameObject listContainer;
		[SerializeField]
		private Text areaNameText;
		[SerializeField]
		private Text nowText;
		[SerializeField]
		private Text maxText;
		[SerializeField]
		private PlayerGuardianInfo[] showGuardians;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable) {
			// Any Argument that is not a GuardianPictureBookInfo becomes null here.
			var info = Argument as GuardianPictureBookInfo;
			yield return Observable.FromCoroutine(() => GuardianList(info.home, info.guardians, info.now, info.max)).StartAsCoroutine();
			yield break;
		}

		public override IEnumerator InitialRequestData() {
			yield break;
		}
		private IEnumerator GuardianList(Datapool.Staticdata.Guardianhome home, PlayerGuardianInfo[] guardians, int now, int max) {
			yield return ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(guardians.Select(x => x.ID).ToArray(), GuardianThumnailType.Icon, this).StartAsCoroutine();
			areaNameText.text = home.guardian_home;
			nowText.text = now.ToString();
			maxText.text = max.ToString();

			var makeList = new List<IObservable<Unit>>();
			var children = new List<PBGuardianCell>();
			foreach (var g in guardians.OrderBy(t => t.bookId)) {
				var cell = listContainer.Add(pbGuardianCellRes).GetComponent<PBGuardianCell>();
				children.Add(cell);
				makeList.Add(cell.MakeCellAsync(g));
			}

			// Clicks are subscribed only after every MakeCellAsync has completed, so click
			// handling begins once all cells are built.
			yield return Observable.WhenAll(makeList).StartAsCoroutine();
			var clickList = children.Select(cell => cell.onClickCellAsObservable()).ToArray();
			Observable.Merge(clickList).SelectMany(cell => nextScreen(cell)).Subscribe().AddTo(gameObject);

			// スワイプ設定
			showGuardians = guardians.Where(g => g.isGet || g.isMeet).OrderBy(x => x.bookId).ToArray(); ;
			yield break;
		}
		private IEnumerator nextScreen(PlayerGuardianInfo sd) {
			GameObject screen = null;
			// Finds the clicked guardian's position in showGuardians by ID, so with the list [A,
			// B], clicking B gives index 1. First throws if the clicked guardian is in neither
			// group.
			var pbDetailInfo = new GuardianPictureBookDetailSetting(showGuardians, showGuardians.Select((g, index) => new { g = g, index = index }).First(p => p.g.ID == sd.ID).index);
			yield return SingletonBase<ScreenManager>.Instance.PushScreen(14, pbDetailInfo, LoadSceneMode.Single).StartAsCoroutine(result => {
				screen = result;
			});
		}

	}
}
