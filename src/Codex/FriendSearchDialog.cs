/*
 * Runs a numeric keypad dialog for searching users by friend ID. BeforeInitializeScreen shows the
 * player's own comma-formatted ID and wires the digit, clear and backspace buttons, which all edit
 * textNum and copy it into inputNumberText. InitializeScreen wires the close and OK buttons. On
 * empty input, OK shows an input-too-short dialog. Otherwise it searches with textNum and opens
 * FriendSearchDetailDialog on the first match, or shows a not-found dialog when nothing comes
 * back.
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
	public class FriendSearchDialog : ScreenBase {
		/// <summary>
		/// Holds the digits typed so far. Every edit also copies it to inputNumberText, so the OK
		/// handlers can test the label while the search sends this string.
		/// </summary>
		private string textNum = string.Empty;
		[SerializeField]
		private Button button0;
		[SerializeField]
		private Button button1;
		[SerializeField]
		private Button button2;
		[SerializeField]
		private Button button3;
		[SerializeField]
		private Button button4;
		[SerializeField]
		private Button button5;
		[SerializeField]
		private Button button6;
		[SerializeField]
		private Button button7;
		[SerializeField]
		private Button button8;
		[SerializeField]
		private Button button9;
		[SerializeField]
		private Button clearButton;
		[SerializeField]
		private Button okButton;
		[SerializeField]
		private Button BackButton;
		[SerializeField]
		private Button closeButton;
		
		[SerializeField]
		private Text inputNumberText;
		[SerializeField]
		private Text message;

		[SerializeField]
		private GameObject FriendSearchDetailDialog;
		
		
		#region implementation
		
		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			//自分のIDの製作
			string idStr = CodexUtil.NumChangeCommaStr(UserData.data.friend_id);
			//中身のメッセージの生成
			string loaclize  = TextLocalize.GetLocalizeText(CONSTPARAM.Screen_text.ENUM_ID.FRIEND_A_11) 			+ ":" + idStr + "\n" +
							   TextLocalize.GetLocalizeText(CONSTPARAM.Screen_text.ENUM_ID.FRIEND_DIALOG_F_02)	+ "\n" ;
			message.text = loaclize;
			inputNumberText.text = string.Empty;

			//数字ボタンを押されたらインプット
			Observable.Merge(
				button0AsObservable(),
				button1AsObservable(),
				button2AsObservable(),
				button3AsObservable(),
				button4AsObservable(),
				button5AsObservable(),
				button6AsObservable(),
				button7AsObservable(),
				button8AsObservable(),
				button9AsObservable()
				).ForEachAsync(value => {
				// Input is capped at 12 digits: pressing 1, 2, 3 gives "123", and a 13th press is
				// ignored.
				if(textNum.Length < 12) {
					textNum += value.ToString();
					inputNumberText.text = textNum;
				}
			})
			.Merge(clearAsObservable())
			.Subscribe()
			.AddTo(gameObject);
			
			//１文字削除する
			BackButton.OnClickAsObservable().Subscribe(_ => {
				if(textNum.Length > 0) {
					// Drops only the last character, so "123" becomes "12". The length check keeps
					// an empty string from reaching Remove with index -1.
					textNum = textNum.Remove(textNum.Length - 1, 1);
					inputNumberText.text = textNum;
				}
			}).AddTo(gameObject);
			
			yield break;
		}
		
		public override IEnumerator InitialRequestData()
		{
			yield break;
		}
		
		protected override void InitializeScreen()
		{
			base.InitializeScreen();
			
			closeButton.OnClickAsObservable().Subscribe(_ => {
				ScreenManager.Instance.OnBackPressed();
			}).AddTo(gameObject);
			
			// Publish().RefCount() shares one click subscription between the two filtered chains
			// below. Their opposite Where conditions send each click down exactly one of them.
			var okButtonPublish = okButton.OnClickAsObservable().Publish().RefCount();
			
			// Holds the first search result; the chain below captures it and overwrites it on each
			// non-empty search.
			friend_t f_data = null;
			
			//文字数がない場合は入力不足のダイアログを出す
			okButtonPublish.Where(_ => {
				return inputNumberText.text.Length == 0;
			})
				.Subscribe(_ => {
					var dialogCommon = DatapoolFinderEx.findById(DATAPOOL.ROOT.Dialogcommon,(int)DIALOG_COMMON_ENUM_ID.FRIEND_MOJISU_LACK);
					dialogCommon.Create().Subscribe(__ => {
						ScreenManager.Instance.CloseDialog();
					}).AddTo(this);
					
				}).AddTo(gameObject);
			
			//APIに送る
			okButtonPublish.Where(_ => {
				return inputNumberText.text.Length != 0;
			})
				.SelectMany(_ => {
					//ユーザーの検索
					return ObservableJRpc.UserSearch(textNum);
				})
				.Subscribe(db => {
					//何も見つからない場合は、なしのダイアログを出す
					if(db.Length == 0) {
						//なしのダイアログをだす
						var dialogCommon = DatapoolFinderEx.findById(DATAPOOL.ROOT.Dialogcommon,(int)DIALOG_COMMON_ENUM_ID.FRIEND_NONAME);
						dialogCommon.Create().Subscribe(__ => {
							ScreenManager.Instance.CloseDialog();
						}).AddTo(gameObject);
					}else{
						//ユーザ情報を渡す
						f_data = db[0];
						
						//検索結果が見つかった場合は検索結果を表示する画面に行く
						if(f_data != null) {
							// The GameObject that ShowDialog emits is passed on to SetFriendData
							// along with the typed ID, and SelectMany runs that coroutine within
							// the same subscription.
							Observable.SelectMany(ScreenManager.Instance.ShowDialog(this.FriendSearchDetailDialog), go => {
								//データのセット
								return go.GetComponent<FriendSearchDetailDialog>().SetFriendData(f_data, this.textNum);
							}).Subscribe().AddTo( base.gameObject );
						}
					}
				}).AddTo(gameObject);
		}
		
		private IObservable<Unit> clearAsObservable() {
			// ForEachAsync resets both values on every click and returns a Unit stream, which is
			// merged into the keypad subscription so a single AddTo covers it.
			return clearButton.OnClickAsObservable().ForEachAsync(_ => {
				inputNumberText.text = string.Empty;
				textNum = string.Empty;
			});
		}
		/// <summary>
		/// Each digit button maps its clicks to its own digit, and the ten streams are merged into
		/// one input feed.
		/// </summary>
		private IObservable<int> button0AsObservable() {
			return button0.OnClickAsObservable().Select(_ => 0);
		}
		
		private IObservable<int> button1AsObservable() {
			return button1.OnClickAsObservable().Select(_ => 1);
		}
		
		private IObservable<int> button2AsObservable() {
			return button2.OnClickAsObservable().Select(_ => 2);
		}
		
		private IObservable<int> button3AsObservable() {
			return button3.OnClickAsObservable().Select(_ => 3);
		}
		
		private IObservable<int> button4AsObservable() {
			return button4.OnClickAsObservable().Select(_ => 4);
		}
		
		private IObservable<int> button5AsObservable() {
			return button5.OnClickAsObservable().Select(_ => 5);
		}
		
		private IObservable<int> button6AsObservable() {
			return button6.OnClickAsObservable().Select(_ => 6);
		}
		
		private IObservable<int> button7AsObservable() {
			return button7.OnClickAsObservable().Select(_ => 7);
		}
		
		private IObservable<int> button8AsObservable() {
			return button8.OnClickAsObservable().Select(_ => 8);
		}
		
		private IObservable<int> button9AsObservable() {
			return button9.OnClickAsObservable().Select(_ => 9);
		}
		#endregion implementation
	}
}
