/*
 * Shows one friend's profile in a dialog and turns its buttons into a stream of FRIEND_CELL_ACTION
 * values for the caller. SetFriendData stores the friend record, fills the text fields, guardian
 * cell, crown badge and last-login label, and returns an observable merged from the favorite
 * toggle and the release confirmation. BeforeInitializeScreen reads the stored friendData to load
 * the guardian icon, so it relies on SetFriendData having run first. The close button only closes
 * the dialog and emits nothing into that stream.
 */
#pragma warning disable 1591

namespace Codex
{
	using System;
	using System.Collections;
	using System.Linq;
	using UniRx;
	using UniRx.Triggers;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;
	using Datapool.Staticdata;
	using GIGALE;
	using CONSTPARAM;
	public class FriendDetailDialog : ScreenBase {
		[SerializeField]
		private Text FriendRank	= null;
		[SerializeField]
		private Text FriendNum = null;
		[SerializeField]
		private Text FriendBattleNum = null;
		[SerializeField]
		private Text FriendMultiBattleNum = null;
		[SerializeField]
		private Text FriendMCrearMissonNum = null;
		[SerializeField]
		private Text FriendPictureBookNum = null;
		[SerializeField]
		private Text FriendPictureBookMaxNum = null;
		[SerializeField]
		private Text FriendAreaPoint = null;
		[SerializeField]
		private Text FriendName	= null;
		[SerializeField]
		private Image FriendFavorite = null;
		[SerializeField]
		private Text LastLoginMinuteText = null;
		[SerializeField]
		private Text LastLoginText = null;
		[SerializeField]
		private Text LastLoginDayText = null;
		[SerializeField]
		private FriendGuardianCell	GuardianCell = null;
		[SerializeField]
		private Text crownNumText = null;

		[SerializeField]
		private Button	OKINIIRIButton = null;
		[SerializeField]
		private Button	cancelButton = null;

		[SerializeField]
		private Button closeButton = null;

		/// <summary>
		/// Set by SetFriendData; the favorite handler may replace it with the matching record from
		/// DATAPOOL.ROOT.friend_change.
		/// </summary>
		private friend_t friendData;

		/// <summary>
		/// WhenAll completes only after both the guardian sprite sheet and this friend's guardian
		/// icon observables complete, so the screen waits for both.
		/// </summary>
		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable) {
			var sheet = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this);

			var task = ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(this.friendData.cache_userdata.gd.guardian_id, GuardianThumnailType.Icon, this);

			yield return Observable.WhenAll(sheet, task).StartAsCoroutine();
		}

		public override IEnumerator InitialRequestData() {
			yield break;
		}

		protected override void InitializeScreen() {
			closeButton.OnClickAsObservable().Subscribe(_ => {
				SingletonBase<ScreenManager>.Instance.CloseDialog(false);
			}).AddTo(gameObject);
		}

		public IObservable<FRIEND_CELL_ACTION> SetFriendData(friend_t data, string ID)
		{
			friendData = data;

			// Only the value 1 swaps in the cancellation sprite; any other flag leaves the button
			// with the sprite it already has.
			if (friendData.selection_flg == 1) {
				OKINIIRIButton.image.sprite = SpriteLoader.loadSprite("f_favorites_cancellation_button");
			}

			// Subscribing starts the cell's fill coroutine; AddTo ends that subscription when this
			// dialog's GameObject is destroyed.
			GuardianCell.CreateGuardianAsObservable(friendData.cache_userdata.gd).Subscribe().AddTo(gameObject);

			this.FriendRank.text = friendData.cache_userdata.rank.ToString();
			this.FriendName.text = friendData.cache_userdata.name;
			this.FriendNum.text = friendData.FriendNum();
			this.FriendBattleNum.text = friendData.BattleNum();
			this.FriendMultiBattleNum.text = friendData.MultiBattleNum();
			this.FriendMCrearMissonNum.text = friendData.ClearMissonNum();
			this.FriendPictureBookNum.text = friendData.FriendPictureBookNum();
			this.FriendPictureBookMaxNum.text = friendData.FriendPictureBookMaxNum();
			this.FriendAreaPoint.text = friendData.LastMap();
			FriendFavorite.enabled = friendData.IsSelection();

			LastLoginTimeSet(friendData.cache_userdata.login_stamp);
			{
				// The badge starts hidden and stays hidden for a count of 0 or less; 150 is
				// clamped to 99 and shown as "99", while 7 shows "7".
				crownNumText.transform.parent.gameObject.SetActive(false);
				int count = friendData.cache_userdata.counter.trp.stg;
				if (count > 99) count = 99;
				if (count > 0) {
					crownNumText.text = count.ToString();
					crownNumText.transform.parent.gameObject.SetActive(true);
				}
			}

			// Publish().RefCount() shares one confirmation dialog between the two Where branches
			// below, so a click opens one dialog instead of one per subscriber. BUTTON_L closes
			// this dialog with false and yields None, BUTTON_R yields Destroy.
			var dialogResult = cancelButton.OnClickAsObservable() 
				.SelectMany(_ => 
				{
					Dialogcommon dialogData = DatapoolFinderEx.findById(DATAPOOL.ROOT.Dialogcommon, (int)CONSTPARAM.Dialogcommon.ENUM_ID.FRIEND_RELEASE);
					return ObservableDialog.Create(dialogData);
				}).Publish().RefCount();

			return Observable.Merge(
				Observable.Merge(
				OKINIIRIButton.OnClickAsObservable()
					.SelectMany(_ => { 
						// 画面を閉じる
						SingletonBase<ScreenManager>.Instance.CloseDialog(false);
				
						// フレンドをお気に入りにする
						if (DATAPOOL.ROOT.friend_change != null && DATAPOOL.ROOT.friend_change.ToList().Find(x => x.friend_uid == friendData.friend_uid) != null) {
							// The record with the same friend_uid in friend_change can carry a
							// newer selection_flg than the copy passed in, so it wins when
							// present.
							friendData = DATAPOOL.ROOT.friend_change.ToList().Find(x => x.friend_uid == friendData.friend_uid);
						}
						// A flag that is neither SELECION nor NOT_SELECION leaves selection at 0,
						// and that 0 is sent unchanged.
						int selection = 0;
						if (friendData.selection_flg == (int)FRIEND_STATUS.SELECION)
						{
							// キャンセル
							selection = (int)FRIEND_STATUS.NOT_SELECION;
						} else if (friendData.selection_flg == (int)FRIEND_STATUS.NOT_SELECION) {
							// お気に入り登録
							selection = (int)FRIEND_STATUS.SELECION;
						}

						// Selection is emitted only when this request emits, after the dialog has
						// already been closed.
						return ObservableJRpc.FriendFavorite(ID, selection);
					})
					.Select(_ => FRIEND_CELL_ACTION.Selection)
				  ,
				Observable.Merge(
					// キャンセル「いいえ」
					dialogResult.Where(result => result == DialogButton.BUTTON_L)
						.Do(_ => SingletonBase<ScreenManager>.Instance.CloseDialog(false))
						.Select(_ => FRIEND_CELL_ACTION.None)
					,
					// キャンセル「はい」
					dialogResult.Where(result => result == DialogButton.BUTTON_R)
						.SelectMany(_ =>
						{
							// The release request takes an array, here holding just this friend's
							// ID, and is sent after the dialog closes with true.
							var ary = new string[] { ID };
							SingletonBase<ScreenManager>.Instance.CloseDialog(true);
							return ObservableJRpc.FriendsAllResolution(ary, true);
						})
						.Select(_ => FRIEND_CELL_ACTION.Destroy)
				)
				)
			);

		}

		/// <summary>
		/// Measures the login stamp against server time and shows exactly one of three labels,
		/// picking the largest nonzero unit. Example: 1 day 5 hours shows only the day label with
		/// "1"; 0 days 3 hours shows the hour label with "3"; under a minute falls to the last
		/// branch and shows the minute label with "0".
		/// </summary>
		private void LastLoginTimeSet(int timestamp)
		{
			long serverTime = DATAPOOL.ROOT.userdata.ap.nowtime;
			TimeSpan time = TimeUtils.GetRemainingTime(timestamp, serverTime);
			if (time.Days != 0)
			{
				LastLoginDayText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.FRIEND_G_08, time.Days.ToString());
				LastLoginDayText.enabled = true;
				LastLoginText.enabled = false;
				LastLoginMinuteText.enabled = false;
			}
			else if (time.Hours != 0)
			{
				LastLoginText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.FRIEND_A_09, time.Hours.ToString());
				LastLoginDayText.enabled = false;
				LastLoginText.enabled = true;
				LastLoginMinuteText.enabled = false;
			}
			else if (time.Minutes != 0)
			{
				LastLoginMinuteText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.FRIEND_G_07, time.Minutes.ToString());
				LastLoginDayText.enabled = false;
				LastLoginText.enabled = false;
				LastLoginMinuteText.enabled = true;
			}
			else {
				LastLoginMinuteText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.FRIEND_G_07, "0");
				LastLoginDayText.enabled = false;
				LastLoginText.enabled = false;
				LastLoginMinuteText.enabled = true;
			}
		}
	}
}
#pragma warning restore 1591
