/*
 * A one-button notice dialog whose OK button closes it. The click subscription is made during
 * screen setup and is disposed with the dialog's object; no data is requested.
 */
using Codex;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class ShortagFriendPointDialog : ScreenBase
	{
		[SerializeField]
		private Button OkButton;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			this.OkButton.OnClickAsObservable().Subscribe(delegate (Unit __)
			 {
				 SingletonBase<ScreenManager>.Instance.CloseDialog(false);
			 }).AddTo(base.gameObject);
			yield break;
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}
	}
}
