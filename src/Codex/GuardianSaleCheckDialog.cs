/*
 * Confirms the sale of the guardians given to setSaleGuardians, highest rarity shown first.
 * Confirming sends their ids to the server. The ids in the response are pushed once through
 * SaledIdsAsObservable, and the returned items go to the result dialog. Each button reacts only to
 * its first click.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Datapool;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using OutGameDataCache;

namespace Codex
{
	public class GuardianSaleCheckDialog : ScreenBase
	{
		[SerializeField]
		private GameObject	resGuardianCell;
		[SerializeField]
		private Text		cautionMessage;
		[SerializeField]
		private GameObject	gridContainer;
		[SerializeField]
		private Button		decisionButton;
		[SerializeField]
		private Button		cancelButton;
		[SerializeField]
		private GameObject	saleResultDialogRes;

		/// <summary>
		/// Emits one id array and then completes, so late subscribers get no ids.
		/// </summary>
		private Subject<string[]>	saledEvent = new Subject<string[]>();

		PlayerGuardianInfo[]		info;

		override protected IEnumerator BeforeInitializeScreen (IObservable<Unit> initialRequestDataAsObservable)
		{
			cancelButton.OnClickAsObservableOnce ().Subscribe (_ =>
			{
				ScreenManager.Instance.CloseDialog(false);
			}).AddTo (this);

			decisionButton.OnClickAsObservableOnce ()
				.Select (_ => info.Select (g => g.uniqueId).ToArray())
				.SelectMany (uniqueIds => ObservableJRpc.GuardianSale (uniqueIds))
				.Do (response => {
					saledEvent.OnNext (response.Item2);
					saledEvent.OnCompleted ();
				})
				.Select(response => response.Item1)
				// Not tied to this dialog: showing the result closes it, and its end must not stop
				// the result dialog's showing.
				.SelectMany (showItem => ScreenManager.Instance.ShowDialog (saleResultDialogRes, showItem, true))
				.Subscribe ();
			yield break;
		}

		override public IEnumerator InitialRequestData ()
		{
			yield break;
		}

		public IObservable<string[]> SaledIdsAsObservable()
		{
			return saledEvent.AsObservable();
		}

		/// <summary>
		/// Adds cells without clearing the container, so calling this twice adds to the grid.
		/// </summary>
		public void setSaleGuardians (PlayerGuardianInfo[] guardians)
		{
			info = guardians;
			foreach (var gui in guardians.OrderByDescending (g => g.Rarity))
			{
				var cell = gridContainer.Add (resGuardianCell, TransformCloneType.KeepOriginal).GetComponent<GuardianCellController> ();
				cell.CreateGuardianAsObservable (gui, true).Subscribe().AddTo (this.gameObject);
				cell.setSaleDialogMode ();
			}
			//レアリティ横の売却警告表示
			if(guardians.Any(g => g.isRarityOver4))
			{
				cautionMessage.enabled = true;
			}
			else
			{
				cautionMessage.enabled = false;
			}
		}
	}
}
