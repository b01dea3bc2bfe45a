/*
 * Fills a friend profile dialog from a friend_t record. SetFriendData first waits for the guardian
 * sprite sheet and the friend's guardian thumbnail, then builds the guardian cell and writes the
 * rank, name, counters, last login and crown count. The close and cancel buttons are wired in
 * InitializeScreen and only close the dialog. SetFriendData wires the OK button: it sends a friend
 * request, shows a common confirmation dialog and, after both complete, closes with true.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine.UI;
using UniRx;
using Datapool.Staticdata;
using Unity.Linq;
using CONSTPARAM;

namespace Codex
{
	public class FriendSearchDetailDialog : ScreenBase {
		[SerializeField]
		private Text FriendRank;
		[SerializeField]
		private Text FriendNum;
		[SerializeField]
		private Text FriendBattleNum;
		[SerializeField]
		private Text FriendMultiBattleNum;
		[SerializeField]
		private Text FriendMCrearMissonNum;
		[SerializeField]
		private Text FriendPictureBookNum;
		[SerializeField]
		private Text FriendPictureBookMaxNum;
		[SerializeField]
		private Text FriendAreaPoint;
		[SerializeField]
		private Text FriendName;
		[SerializeField]
		private Text LastLoginMinuteText;
		[SerializeField]
		private Text LastLoginText;
		[SerializeField]
		private Text LastLoginDayText;
		[SerializeField]
		private Text crownNumText;
		[SerializeField]
		private FriendGuardianCell GuardianCell;
		
		[SerializeField]
		private Button OKButton;
		[SerializeField]
		private Button cancelButton;
		[SerializeField]
		private Button closeButton;

		/// <summary>
		/// Set by SetFriendData and read by its later steps; it is null until that coroutine runs.
		/// </summary>
		friend_t friendData;
		#region implementation
		
		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			yield break;
		}
		
		public override IEnumerator InitialRequestData()
		{
			yield break;
		}
		
		protected override void InitializeScreen()
		{
			closeButton.OnClickAsObservable().Subscribe(_ => {
				ScreenManager.Instance.CloseDialog();
			}).AddTo(gameObject);
			
			cancelButton.OnClickAsObservable().Subscribe(_ => {
				ScreenManager.Instance.CloseDialog();
			}).AddTo(gameObject);
		}
		
		public IEnumerator SetFriendData(friend_t data, string ID)
		{
			
			friendData = data;
			
			var sheetObservable = SpriteLoader.LoadSpriteSheet( CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN ,this );
			var loadObservable = ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(friendData.cache_userdata.gd.guardian_id, GuardianThumnailType.Icon, this);
			// WhenAll holds the coroutine here until both the sheet load and the thumbnail load
			// complete, so the guardian cell and the texts below are set up only after that.
			yield return Observable.WhenAll(sheetObservable, loadObservable).StartAsCoroutine();
			GuardianCell.CreateGuardianAsObservable(friendData.cache_userdata.gd).Subscribe().AddTo(gameObject);
			FriendRank.text = friendData.cache_userdata.rank.ToString();
			FriendName.text = friendData.cache_userdata.name;
			FriendNum.text = friendData.FriendNum();
			FriendBattleNum.text = friendData.BattleNum();
			FriendMultiBattleNum.text = friendData.MultiBattleNum();
			FriendMCrearMissonNum.text = friendData.ClearMissonNum();
			FriendPictureBookNum.text = friendData.FriendPictureBookNum();
			FriendPictureBookMaxNum.text = friendData.FriendPictureBookMaxNum();
			FriendAreaPoint.text = friendData.LastMap();
			
			//最終ログイン
			LastLoginTimeSet(friendData.cache_userdata.login_stamp);
			//クラウン数
			crownNumText.transform.parent.gameObject.SetActive(false);
			//クラウンの最大表示数を99にする
			int ucrown = friendData.cache_userdata.counter.trp.stg;
			// Values above 99 are clamped, so 150 crowns shows "99". A count of zero or less
			// leaves the crown badge hidden by the line above.
			if(ucrown > 99) {
				ucrown = 99;
			}
			if(ucrown > 0) {
				crownNumText.text = ucrown.ToString();
				crownNumText.transform.parent.gameObject.SetActive(true);
			}

			//OKボタンが押されたらフレンド申請を送って、申請完了ダイアログを閉じる
			OKButton.OnClickAsObservable().SelectMany(_ => {
				// SelectMany chains the steps: the confirmation dialog is created only after the
				// friend request emits, and the dialog closes only after the confirmation emits.
				return ObservableJRpc.FriendRequest( data.cache_userdata.gd.uid, true );
			})
			.SelectMany(_ => {
				var dialogCommon = DatapoolFinderEx.findById(DATAPOOL.ROOT.Dialogcommon, (int)DIALOG_COMMON_ENUM_ID.FRIEND);
				return dialogCommon.Create();
			})
			.Subscribe(_ => {
				ScreenManager.Instance.CloseDialog(true);
			})
			.AddTo(gameObject);
		}
		
		/// <summary>
		/// Shows the time since the login stamp in its largest nonzero unit, checking days, then
		/// hours, then minutes; for example, 1 day 5 hours shows only the day text with "1".
		/// Afterwards exactly one of the three labels is enabled, and anything under a minute falls
		/// through to the minute label with "0".
		/// </summary>
		private void LastLoginTimeSet(int timestamp) {
			var now_unixtime = DATAPOOL.ROOT.userdata.ap.nowtime;
			var twoTime = TimeUtils.GetRemainingTime(timestamp, now_unixtime);
			//最終ログイン
			if(twoTime.Days != 0) {
				//X日前
				LastLoginDayText.text = TextLocalize.CreateText( CONSTPARAM.Screen_text.ENUM_ID.FRIEND_G_08, twoTime.Days.ToString());
				LastLoginDayText.enabled = true;
				LastLoginText.enabled = false;
				LastLoginMinuteText.enabled = false;
				
			}else if(twoTime.Hours != 0) {
				//X時間前
				LastLoginText.text = TextLocalize.CreateText( CONSTPARAM.Screen_text.ENUM_ID.FRIEND_A_09, twoTime.Hours.ToString());
				LastLoginDayText.enabled = false;
				LastLoginText.enabled = true;
				LastLoginMinuteText.enabled = false;
			}else if(twoTime.Minutes != 0) {
				//X分前
				LastLoginMinuteText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.FRIEND_G_07, twoTime.Minutes.ToString());
				LastLoginDayText.enabled = false;
				LastLoginText.enabled = false;
				LastLoginMinuteText.enabled = true;
			}else{
				LastLoginMinuteText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.FRIEND_G_07, "0");
				LastLoginDayText.enabled 	= false;
				LastLoginText.enabled 		= false;
				LastLoginMinuteText.enabled = true;
			}
		}
		#endregion implementation
	}
}
