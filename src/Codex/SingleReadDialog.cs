/*
 * Dialog that shows a single opened present: before initialization it takes the first entry of the
 * opened-present list and shows it in one reward cell, and the close button closes the dialog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;
using Codex.Home;
using System.Linq;
using System.Collections.Generic;

namespace Codex
{
	public class SingleReadDialog : ScreenBase
	{
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private PresentRewardDialogCell rewardCell;

		protected override IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{
			var openItem = DATAPOOL.ROOT.presentbox_open.OpenArray().FirstOrDefault ();
			setGetItemData (openItem);
			yield break;
		}

		protected override void InitializeScreen ()
		{
			base.InitializeScreen ();
			closeButton.OnClickAsObservable ().Subscribe (_ => ScreenManager.Instance.CloseDialog ()).AddTo (this);
		}

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		public void setGetItemData (HomeExtraData present)
		{
			// An empty opened list yields null, which leaves the cell as set in the editor.
			if (present == null) {
				return;
			}

			rewardCell.SetReward (present);

		}

	}
}
