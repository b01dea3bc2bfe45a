using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Datapool.Staticdata;

namespace Codex
{
	/// <summary>
	/// Lists the rewards handed in as its argument (CodexRewardData[]); closing it completes
	/// onClickCloseButton.
	/// </summary>
	public class RewardDataDialog : ScreenBase
	{
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Text rewardText;

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		protected override void InitializeScreen ()
		{
			base.InitializeScreen ();
			var rewards = Argument as CodexRewardData[] ?? new CodexRewardData[0];
			rewardText.text = string.Join ("\n", rewards.Select (r => r.Name () + " x" + r.NumStr () + r.SuffixString ()).ToArray ());
		}

		/// <summary>Emits once when the close button is tapped, after the dialog is closed.</summary>
		public IObservable<Unit> onClickCloseButton ()
		{
			return closeButton.OnClickAsObservable ().First ()
				.Do (_ => ScreenManager.Instance.CloseDialog ());
		}
	}
}
