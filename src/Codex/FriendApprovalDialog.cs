/*
 * Shows the dialog for a pending friend request and turns its buttons into results for the cell
 * that opened it. The second close button only closes the dialog. The first close button and the
 * OK button each close it, send one server call for the given ID, and then report Destroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using UniRx;

namespace Codex
{
	public class FriendApprovalDialog : ScreenBase 
	{
		[SerializeField] private Button closeButton;
		[SerializeField] private Button closeButton2;
		[SerializeField] private Button OkButton;
 
		protected override IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{
			// The subscription is tied to this dialog's GameObject, so it ends when the dialog is
			// destroyed.
			closeButton2.OnClickAsObservable().Subscribe (_ => 
				{
					SingletonBase<ScreenManager>.Instance.CloseDialog();
				}).AddTo(gameObject);
			yield break;
		}

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		/// <summary>
		/// Nothing fires until the caller subscribes. Each RPC reply becomes Destroy, so the caller
		/// reacts after the server answers, not on the click itself.
		/// </summary>
		public IObservable<FRIEND_CELL_ACTION> SetCellData (string ID)
		{
			return Observable.Merge (
				closeButton.OnClickAsObservable().SelectMany (
					_ => {
						SingletonBase<ScreenManager>.Instance.CloseDialog();
						var ids = new string[] { ID };
						return ObservableJRpc.FriendsRequestAllResolution(ids, true);}).Select(_ => FRIEND_CELL_ACTION.Destroy),

				OkButton.OnClickAsObservable().SelectMany (
					_ => {
						SingletonBase<ScreenManager>.Instance.CloseDialog();
						return ObservableJRpc.FriendApproval (ID);}).Select(_ => FRIEND_CELL_ACTION.Destroy)
			);
		}
	}
}
