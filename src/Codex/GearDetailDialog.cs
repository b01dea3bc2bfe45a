/*
 * Shows a gear's details with a lock toggle. Clicks flip only a local flag and the sprite. Closing
 * sends the flag to the server only when it differs from the gear's lock state, and then closes
 * the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UniRx;
using DataJson;
using UnityEngine.ScreenManagement;

namespace Codex {
	public class GearDetailDialog : ScreenBase {
		[SerializeField]
		private Button CancelButton;
		[SerializeField]
		private GearSet GearSet;
		[SerializeField]
		private Button LockIcon;
		private bool lockflg;

		GearInfo info;
		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
			info = Argument as GearInfo;
			lockflg = info.IsLockRP.Value;
			// Hidden during battle; clicks on helper gear are ignored below.
			LockIcon.gameObject.SetActive (!BattlePlayer.IsBattle());
			// Sprite 01 marks unlocked and 02 locked.
			LockIcon.image.sprite = SpriteLoader.loadSprite(!lockflg ? "g_detail_lockicon01" : "g_detail_lockicon02");
			GearSet.SetData(info);
			CancelButton.OnClickAsObservable().
				SelectMany(_ => info.IsLockRP.Value != lockflg ? ObservableJRpc.GearLockFlg(info.uniqueId, lockflg).ForEachAsync(gt => { info.SetGearT(gt); }) : Observable.Return(Unit.Default)). //もしも値が変わっていればサーバに送る
				Subscribe(_ => { ScreenManager.Instance.CloseDialog(false); }).AddTo(gameObject);

			LockIcon.OnClickAsObservable().Where(_ => !info.isHelper).
				Subscribe(_ => {
					lockflg = !lockflg; LockIcon.image.sprite = SpriteLoader.loadSprite(!lockflg ? "g_detail_lockicon01" : "g_detail_lockicon02");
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
		}
	}
}
