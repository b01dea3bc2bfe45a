/*
 * Confirmation dialog that destroys the static quest passed as its argument, after showing that
 * quest's number and title.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class QuestDestroyDialog : ScreenBase
	{
#pragma warning disable 0649
		[SerializeField] Text			questNumber;
		[SerializeField] Text			questTitle;
		[SerializeField] Text           systemMessage;
		[SerializeField] Button			buttonOk;
		[SerializeField] Button			buttonClose;
#pragma warning restore 0649

		//==========================================================
		protected override IEnumerator BeforeInitializeScreen( IObservable<Unit> initialRequestDataAsObservable )
		{
			var quest = Argument as Datapool.Staticdata.Questlist;

			questNumber.text = quest.QuestNubmer();
			questTitle.text = quest.name;

			// On OK, the destruct RPC runs for the quest ID. Once it returns, this dialog closes
			// with true as its result and a quest-deleted notice opens, which closes a dialog when
			// it is dismissed.
			buttonOk.OnClickAsObservable()
				.SelectMany( _ => ObservableJRpc.QuestDestruct( quest.ID ) )
				.Subscribe( _ =>
				{
					SingletonBase<ScreenManager>.Instance.CloseDialog( true );

					ObservableDialog.Create( CONSTPARAM.Dialogcommon.ENUM_ID.QUEST_DELETE )
						.StartAsCoroutine( _2 => SingletonBase<ScreenManager>.Instance.CloseDialog() );
				} ).AddTo( this );

			// Close dismisses the dialog without a result and without calling the RPC.
			buttonClose.OnClickAsObservable().Subscribe( _ => SingletonBase<ScreenManager>.Instance.CloseDialog() ).AddTo( this );
			yield break;
		}

		//==========================================================
		public override IEnumerator InitialRequestData()
		{
			yield break;
		}
	}
}
