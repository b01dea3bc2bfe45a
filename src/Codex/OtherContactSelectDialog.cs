/*
 * Region picker for the contact form. Close dismisses it, and the NA and EU buttons open
 * OtherContactDialog with the matching area code as its argument.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;
using System;
namespace Codex
{
	public class OtherContactSelectDialog : ScreenBase
	{
		[SerializeField] private Button closeButton;
		[SerializeField] private Button naButton;
		[SerializeField] private Button euButton;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			closeButton.OnClickAsObservable().Subscribe(_ => {
				SingletonBase<ScreenManager>.Instance.CloseDialog();
			}).AddTo(gameObject);
			// NA and EU are wired only after the dialog prefab has loaded, so clicks before that
			// do nothing. The code travels as a string, which OtherContactDialog parses with
			// int.Parse.
			SingletonBase<ResourceLoader>.Instance.LoadAsync<GameObject>("Screen/AppStart/OtherContactDialog", false, obj =>
				{
					naButton.OnClickAsObservable().SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog(obj,((int)OtherContactDialog.AREA_NA).ToString()))
						.Subscribe()
						.AddTo(gameObject);

					euButton.OnClickAsObservable().SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog(obj,((int)OtherContactDialog.AREA_EU).ToString()))
					   .Subscribe()
					   .AddTo(gameObject);
				});

			yield break;
		}
		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

	}
}
