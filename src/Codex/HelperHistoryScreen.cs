/*
 * Lists the players who borrowed the user's helper. BeforeInitializeScreen waits for the helper
 * history request, then SetHelperData reads DATAPOOL.ROOT.helper_lend_history. It batch-loads
 * every guardian thumbnail, adds one FriendCell per entry to the scroll container and toggles the
 * empty message.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;

namespace Codex
{
	public class HelperHistoryScreen : ScreenBase {
		/// <summary>
		/// 生成するセル
		/// </summary>
		[SerializeField]
		private GameObject friendCell;

		[SerializeField]
		private GameObject scrollContainer;
		[SerializeField]
		private Text notFriendMessage;

		#region implementation
		
		protected override IEnumerator BeforeInitializeScreen(IObservable<UniRx.Unit> initialRequestDataAsObservable) {
			yield return ObservableJRpc.GetHelperHistoryList().StartAsCoroutine();
			yield return Observable.FromCoroutine(() => SetHelperData()).StartAsCoroutine();
		}
		
		private IEnumerator SetHelperData() {
			//必要なのは listにあるガーディアンのid
			var guardianIds = DATAPOOL.ROOT.helper_lend_history.Select(h => h.cache_userdata.gd.guardian_id).ToArray();
			// All the icons load in one batch before any cell is created.
			yield return ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(guardianIds, GuardianThumnailType.Icon, this).StartAsCoroutine();

			int i = 0;
			foreach( var friends in DATAPOOL.ROOT.helper_lend_history) {
				//グーディアンユーザの生成
				var friend = scrollContainer.Add(friendCell).GetComponent<FriendCell>();
				//グーディアンユーザの表記
				friend.CreateGuardianAsObservable(friends).Subscribe().AddTo(gameObject);
				i++;
			}

			//表示を求められているガーディアンの数の中で
			if( i != 0) {
				notFriendMessage.gameObject.SetActive( false );
			}else if( i == 0 ) {
				notFriendMessage.gameObject.SetActive( true );
			}
		}

		public override IEnumerator InitialRequestData() {
			yield break;
		}
		#endregion implementation
	}
}
