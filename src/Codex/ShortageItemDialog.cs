/*
 * A yes/no dialog: Yes asks the screen manager to switch to screen 56 and No closes the dialog.
 * Both subscriptions end with the dialog's object, and no data is requested.
 */
using Codex;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class ShortageItemDialog : ScreenBase
	{
		[SerializeField]
		private Button YesButton;

		[SerializeField]
		private Button NoButton;

		[SerializeField]
		private Text MessageText;

		protected override IEnumerator BeforeInitializeScreen(IObservable<UniRx.Unit> initialRequestDataAsObservable)
		{
			this.YesButton.OnClickAsObservable()
				.SelectMany(_ => SingletonBase<ScreenManager>.Instance.SetNextScreen(56, null))
				.Subscribe<GameObject>().AddTo(base.gameObject);
			this.NoButton.OnClickAsObservable().Subscribe(delegate (UniRx.Unit __)
			{
				SingletonBase<ScreenManager>.Instance.CloseDialog(false);
			}).AddTo(base.gameObject);
			yield break;
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		/// <summary>
		/// The label's current text is used as the template passed with text to
		/// TextLocalize.CreateText, so the result depends on what the label holds at call time.
		/// </summary>
		public void SetText(string gacha, string text)
		{
			string text2 = this.MessageText.text;
			this.MessageText.text = TextLocalize.CreateText(text2, text);
		}
	}
}
