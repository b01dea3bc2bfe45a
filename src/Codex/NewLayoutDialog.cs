using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	/// <summary>
	/// The "box is full" dialog: guardian, gear or item storage. Its left button closes it, its right
	/// button opens the shop, where the boxes are extended. OnClickButtons emits false either way: the flow
	/// that checked storage does not go on.
	/// </summary>
	public class NewLayoutDialog : ScreenBase
	{
		public enum NL_DIALOG_TYPE
		{
			GUARDIAN_SHORTAGE,
			GEAR_SHORTAGE,
			ITEM_SHORTAGE,
		}

		/// <summary>The shop (box expansions) the right button opens.</summary>
		private const int ShopScreenId = 56;

		public NL_DIALOG_TYPE type;

		[SerializeField] private Text messageText;
		[SerializeField] private Button buttonLeft;
		[SerializeField] private Button buttonRight;

		public IObservable<bool> OnClickButtons()
		{
			if (messageText != null)
			{
				messageText.text = type.ToString();
			}
			var left = buttonLeft.OnClickAsObservable().Select(_ => false);
			var right = buttonRight.OnClickAsObservable().Select(_ => true);
			return Observable.Merge(left, right)
				.First()
				.Do(toScreen =>
				{
					ScreenManager.Instance.CloseDialog();
					if (toScreen)
					{
						ScreenManager.Instance.SetNextScreen(ShopScreenId).Subscribe();
					}
				})
				.Select(_ => false);
		}
	}
}
