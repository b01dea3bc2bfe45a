using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;

namespace Codex
{
	/// <summary>
	/// The friend screen (55, from the home's FriendButton): the friends, the sent and the received
	/// requests of friend/enumerate as FriendCells, one list at a time; the friend count against the
	/// limit, the received requests' badge, the sort dialog, the search dialog and the helper history.
	/// </summary>
	public class FriendScreen : ScreenBase {
		/// <summary>HelperHistoryScreen's screen id.</summary>
		public const int HELPER_HISTORY = 110;

		[SerializeField] private GameObject friendCell;
		[SerializeField] private GameObject scrollContainer;
		[SerializeField] private Text notFriendMessage;
		[SerializeField] private Text friendNumText;
		[SerializeField] private Button friendListButton;
		[SerializeField] private Button orderListButton;
		[SerializeField] private Button receiveListButton;
		[SerializeField] private Button sortButton;
		[SerializeField] private Button searchButton;
		[SerializeField] private Button helperHistoryButton;
		[SerializeField] private GameObject BadgeNumOriginal;
		[SerializeField] private GameObject SortDialogRes;
		[SerializeField] private GameObject SearchDialogRes;

		// 0: friends, 1: sent requests, 2: received requests
		private int tab;
		private int sortKey;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			yield return Observable.WhenAll(
				SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this),
				ObservableJRpc.GetFriendList().AsUnitObservable()).StartAsCoroutine();
		}

		protected override void InitializeScreen()
		{
			base.InitializeScreen();
			friendListButton.OnClickAsObservable().Subscribe(_ => ShowList(0)).AddTo(this);
			orderListButton.OnClickAsObservable().Subscribe(_ => ShowList(1)).AddTo(this);
			receiveListButton.OnClickAsObservable().Subscribe(_ => ShowList(2)).AddTo(this);

			// -1 is the sort dialog's close button: the order stays.
			sortButton.OnClickAsObservable()
				.SelectMany(_ => ScreenManager.Instance.ShowDialog(SortDialogRes))
				.SelectMany(go => go.GetComponent<FriendSortDialog>().ObservableSortKey())
				.Where(key => key != -1)
				.Subscribe(key => { sortKey = key; ShowList(tab); }).AddTo(this);

			// A request sent from the search has joined the sent list when the dialog goes.
			searchButton.OnClickAsObservable()
				.SelectMany(_ => ScreenManager.Instance.ShowDialog(SearchDialogRes))
				.SelectMany(go => go.OnDestroyAsObservable())
				.Subscribe(_ => ShowList(tab)).AddTo(this);

			helperHistoryButton.OnClickAsObservable()
				.SelectMany(_ => ScreenManager.Instance.SetNextScreen(HELPER_HISTORY))
				.Subscribe().AddTo(this);

			ShowList(0);
		}

		/// <summary>Builds the cells of one list; a cell that acted (removed, approved, favourite) builds them again.</summary>
		private void ShowList(int index)
		{
			tab = index;
			StartCoroutine(CreateCells(index == 0 ? Sorted(DATAPOOL.ROOT.friend) : index == 1 ? DATAPOOL.ROOT.friend_order : (IFriendData[])DATAPOOL.ROOT.friend_receive));
		}

		private IEnumerator CreateCells(IFriendData[] list)
		{
			var guardianIds = list.Select(f => f.CacheUserdata().gd.guardian_id).ToArray();
			yield return ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(guardianIds, GuardianThumnailType.Icon, this).StartAsCoroutine();

			scrollContainer.Children().Destroy();
			foreach (var data in list) {
				var cell = scrollContainer.Add(friendCell).GetComponent<FriendCell>();
				cell.name = data.CacheUserdata().name;
				cell.CreateGuardianAsObservable(data).Subscribe().AddTo(cell);
				cell.UpdateCellSubject().Subscribe(_ => ShowList(tab)).AddTo(this);
			}
			notFriendMessage.gameObject.SetActive(list.Length == 0);

			friendNumText.text = DATAPOOL.ROOT.friend.Length + "/" + UserData.FriendMax();
			DATAPOOL.ROOT.notice_friend_request = DATAPOOL.ROOT.friend_receive.Length;
			if (DATAPOOL.ROOT.notice_friend_request != 0) {
				receiveListButton.gameObject.SetBagde(BadgeNumOriginal, new Vector2(12.2f, -6.1f), DATAPOOL.ROOT.notice_friend_request, "Badge");
			} else {
				receiveListButton.gameObject.DeleteBagde("Badge");
			}
			ScreenManager.Instance.UpdateBadge();
		}

		/// <summary>The friends in the order of the sort key the sort dialog gave (as GuardianSortCell numbers them).</summary>
		private IFriendData[] Sorted(friend_t[] friends)
		{
			Func<PlayerGuardianInfo, int> key;
			switch (sortKey) {
				case 1: key = g => -g.Element; break;
				case 2: key = g => g.Level; break;
				case 3: key = g => g.Rarity; break;
				case 4: key = g => g.MaxHp; break;
				case 5: key = g => g.MaxAtk; break;
				case 6: key = g => g.MaxDef; break;
				case 7: key = g => g.MaxMagAtk; break;
				case 8: key = g => g.MaxMagdef; break;
				case 9: key = g => g.MaxLuck; break;
				case 10: key = g => g.Race; break;
				default: return friends;
			}
			return friends.OrderByDescending(f => key(f.cache_userdata.GuardianInfo())).ToArray();
		}
	}
}
