/*
 * Dialog that fetches nothing and only wires its close button to ScreenManager.CloseDialog. AddTo
 * ties that subscription to the dialog's GameObject.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;
using SRPG;

namespace Codex
{
	public class GachaLimitOverDialog : ScreenBase
	{
		[SerializeField] Button closeButton;

		protected override IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{
			closeButton.OnClickAsObservable ()
				.Subscribe (_ =>
				            {
				SingletonBase<ScreenManager>.Instance.CloseDialog();
			}).AddTo (gameObject);
			yield break;
		}

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}
	}
}
