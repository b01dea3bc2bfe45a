/*
 * Builds an index of guardian homes and plays the picture-book rewards that are waiting. Before
 * the screen shows, it loads the picture-book sprite sheet, awaits
 * ObservableJRpc.GuardianDictionaryReward, calls BookManager.Split, then adds one cell per
 * Guardianhome and merges the cells' clicks. A click opens screen 20 with that home's guardians
 * and two counts. Once the screen is visible, any pending book_reward_complete entries each play a
 * loaded effect in turn, the pending list is cleared, and the collected reward data opens a reward
 * dialog. BookRewordComplete gets an entry's display name and count from the player guardian found
 * by its book id.
 */
using Codex.Book;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.ScreenManagement;

namespace Codex {
	public class GuardianPictureBookIndexScreen : ScreenBase {
		#region variable
		[SerializeField]
		private GameObject scrollViewContainer;
		[SerializeField]
		private GameObject pictureBookCellRes;
		#endregion

		#region Unity functions

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable) {
			// Each step is awaited in order, so Split runs only after the reward call completes
			// and before any cell is built.
			yield return SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_PICTUREBOOK, this).StartAsCoroutine();
			yield return ObservableJRpc.GuardianDictionaryReward().StartAsCoroutine();
			BookManager.Split();

			List<IObservable<Tuple<Datapool.Staticdata.Guardianhome, int, int>>> makeList = new List<IObservable<Tuple<Datapool.Staticdata.Guardianhome, int, int>>>();
			foreach (var home in DATAPOOL.ROOT.Guardianhome.Values) {
				var pbCell = scrollViewContainer.Add(pictureBookCellRes).GetComponent<GuardianPBIndexCell>();
				pbCell.setHome(home);
				makeList.Add(pbCell.onClickCellAsObservable());
			}
			// SelectMany starts nextScreen for each click, and AddTo ends the subscription when
			// this GameObject is destroyed.
			Observable.Merge(makeList)
				.SelectMany(tuple => nextScreen(tuple.Item1, tuple.Item2, tuple.Item3))
				.Subscribe()
				.AddTo(gameObject);
			yield break;
		}

		public override IEnumerator InitialRequestData() {
			yield break;
		}

		/// <summary>
		/// The rewards the book request handed out play their effects once the screen shows, then
		/// are listed in the reward dialog.
		/// </summary>
		public override void ViewDidAppear() {
			base.ViewDidAppear();
			// A null book_reward_complete counts as empty, so the method returns without effects
			// or a dialog.
			var rewards = (DATAPOOL.ROOT.book_reward_complete ?? new book_reward_complete_t[0]).Select(r => new BookRewordComplete(r)).ToArray();
			if (rewards.Length == 0) return;
			// FromCoroutine hands rewardEffect a cancellation token that fires when the
			// subscription is disposed. rewardEffect emits the reward array once, and only then
			// does the dialog open.
			Observable.FromCoroutine<Datapool.Staticdata.CodexRewardData[]>((observer, cancel) => rewardEffect(observer, cancel, rewards))
				.SelectMany(rewardDatas => OpenRewardDialog(rewardDatas))
				.Subscribe()
				.AddTo(gameObject);
		}
		/// <summary>
		/// Bundles the home, its guardians from BookManager.getAreaGuardian and the two counts from
		/// the clicked cell into the argument passed to screen 20.
		/// </summary>
		private IEnumerator nextScreen(Datapool.Staticdata.Guardianhome gHome, int now, int max) {
			var argParam = new GuardianPictureBookInfo {
				home = gHome,
				guardians = BookManager.getAreaGuardian(gHome.ID),
				now = now,
				max = max
			};
			yield return SetNextScreen(20, argParam).StartAsCoroutine();
		}
		#endregion

		#region NewEffectCreate
		/// <summary>
		/// Holds only the most recent effect, because each loop pass overwrites it.
		/// </summary>
		SubdueRewardAcquisition2 EffectInstance;

		/// <summary>
		/// Loads the effect prefab once. Then, for each reward, it adds the prefab to the
		/// ScreenManager canvas and waits for StartAction to finish.
		/// </summary>
		private IEnumerator rewardEffect(IObserver<Datapool.Staticdata.CodexRewardData[]> observer, CancellationToken cancel, BookRewordComplete[] rewards) {

			GameObject effectRes = null;
			var rewardDatas = rewards.Select(r => r.reward).ToArray();
			yield return rewardEffectAsset().StartAsCoroutine((GameObject result) => {
				effectRes = result;
			});
			foreach (var reward in rewards) {
				EffectInstance = SingletonBase<ScreenManager>.Instance.canvasObject.Add(effectRes).GetComponent<SubdueRewardAcquisition2>();
				EffectInstance.SetItem(reward.name, reward.rewardHunNum);
				yield return StartCoroutine(EffectInstance.StartAction());
				// Cancellation is checked only between effects. On both this path and the normal
				// end, the pending list is cleared and the full array, including rewards whose
				// effect never played, is emitted once before completion.
				if (cancel.IsCancellationRequested) {
					CodexUtil.DLog($"演出SKIP");
					DATAPOOL.ROOT.book_reward_complete = new book_reward_complete_t[0];
					observer.OnNext(rewardDatas);
					observer.OnCompleted();
					yield break;
				}
			}

			DATAPOOL.ROOT.book_reward_complete = new book_reward_complete_t[0];
			observer.OnNext(rewardDatas);
			observer.OnCompleted();
		}

		/// <summary>
		/// Finishes only when the dialog's close button is clicked.
		/// </summary>
		private IEnumerator OpenRewardDialog(Datapool.Staticdata.CodexRewardData[] rewardDatas) {
			yield return SingletonBase<ScreenManager>.Instance.ShowDialog("GuardianBookRewardDialog", rewardDatas, false)
				.SelectMany(go => go.GetComponent<RewardDataDialog>().onClickCloseButton()).StartAsCoroutine();
		}

		private IObservable<GameObject> rewardEffectAsset() {
			return AssetLoader.loadPrefab("SubdueRewardAcquisition2");
		}

		#endregion
	}

	/// <summary>
	/// Wraps one pending reward entry. t.id finds the player guardian, and t.index picks which of
	/// that guardian's book_reward entries supplies the count.
	/// </summary>
	public class BookRewordComplete {
		private book_reward_complete_t t;

		private Datapool.Staticdata.Player_guardian sdata;

		public BookRewordComplete(book_reward_complete_t table) {
			this.t = table;
			this.sdata = SD_PlayerGuardianExt.findByBookId(DATAPOOL.ROOT.Player_guardian, t.id);
		}

		public string name { get { return sdata.Name(); } }

		public int rewardHunNum { get { return sdata.book_reward[t.index].gettype; } }

		public Datapool.Staticdata.CodexRewardData reward {
			get {
				// Each read builds a new CodexRewardData from the entry's reward id, type and num.
				return new Datapool.Staticdata.CodexRewardData(t.reward.id, t.reward.type, t.reward.num);
			}
		}
	}
}
