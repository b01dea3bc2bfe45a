/*
 * Fills one player cell on the battle result friend page from a ResultFriendData: thumbnail, level
 * against level cap, name, first-user mark and a crown badge. It also wires a friend-request
 * button that opens a request dialog, sends the request and then shows a confirmation.
 */
using Advance;
using CodexPacketHandler;
using Datapool.Staticdata;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Codex
{
	public class ResultFriendGuardianCell : Object2D
	{
		[SerializeField]
		private Image guardianThumbnail;

		[SerializeField]
		private Image firstMark;

		[SerializeField]
		private Button friendReqButton;

		[SerializeField]
		private Text nowLevelText;

		[SerializeField]
		private Text maxLevelText;

		[SerializeField]
		private Text playerNameText;

		[SerializeField]
		private ResultFriendData fdata;
		
		[SerializeField]
		private Text crownNumText;

		public void SetGuardian(ResultFriendData friendData)
		{
			this.fdata = friendData;
			// With no sdata, the thumbnail sprite and material are cleared and the max level text
			// is empty.
			this.guardianThumbnail.sprite = (friendData.sdata != null) ? friendData.sdata.thumbnail() : null;
			this.guardianThumbnail.material = (friendData.sdata != null) ? friendData.sdata.Material() : null;
			this.firstMark.enabled = (friendData.firstUser > 0);
			this.maxLevelText.text = (friendData.sdata != null) ? "/" + friendData.sdata.levelcap.ToString() : string.Empty;
			this.playerNameText.text = friendData.name;
			this.nowLevelText.supportRichText = true;
			// At the level cap the level is shown in green; this needs the rich text setting
			// enabled above.
			if (friendData.sdata != null && friendData.level == friendData.sdata.levelcap)
			{
				this.nowLevelText.text = string.Format("<color=#6DEF82FF>{0}</color>", friendData.level);
			}
			else
			{
				this.nowLevelText.text = friendData.level.ToString();
			}
			// The crown badge starts hidden and is shown only for a positive count capped at 99,
			// e.g. 150 shows 99 and 0 keeps it hidden.
			this.crownNumText.transform.parent.gameObject.SetActive(false);
			int num = friendData.ucrown;
			if (num > 99)
			{
				num = 99;
			}
			if (num > 0)
			{
				this.crownNumText.text = num.ToString();
				this.crownNumText.transform.parent.gameObject.SetActive(true);
			}
			// The button is disabled for players who are already friends.
			this.friendReqButton.interactable = !friendData.isFriend;
			// A click opens the request dialog, awaits FriendRequestAsync, then shows the
			// FRIEND_REQ_END dialog. FirstOrDefault ends the chain after the first completed
			// request, which closes the dialog and disables the button. The subscription ends with
			// this cell's gameObject.
			ObservableExtensions.Subscribe<DialogButton>(Observable.FirstOrDefault<DialogButton>(Observable.SelectMany<Unit, DialogButton>(Observable.SelectMany<GameObject, Unit>(Observable.SelectMany<Unit, GameObject>(this.friendReqButton.OnClickAsObservable(), (Unit _) => SingletonBase<ScreenManager>.Instance.ShowDialog("ResultFriendReqDialog", friendData, false)), (GameObject go) => go.GetComponent<ResultFriendReqDialog>().FriendRequestAsync()), (Unit _) => ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.FRIEND_REQ_END, new object[0]))), delegate(DialogButton _)
			{
				SingletonBase<ScreenManager>.Instance.CloseDialog(false);
				this.friendReqButton.interactable = false;
			}).AddTo(base.gameObject);
		}
	}
}
