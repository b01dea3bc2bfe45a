/*
 * Sort dialog that merges the click streams of its seven sort cells into one stream of sort keys
 * and closes itself on each click. A true bool Argument hides the parts button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using CodexParamTable;

namespace Codex
{
	public class GearSortDialog : ScreenBase
	{
		[SerializeField] GearSortCell PartsButton;
		[SerializeField] GearSortCell RealityButton;
		[SerializeField] GearSortCell GetButton;
		[SerializeField] GearSortCell EffectNumButton;
		[SerializeField] GearSortCell EquipButton;
		[SerializeField] GearSortCell RankButton;
		[SerializeField] GearSortCell CloseButton;

		bool isEquipScreen;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			if( Argument != null )
			{
				// A null or non-bool Argument leaves isEquipScreen false, so the parts button
				// stays visible.
				if( Argument is bool )
				{
					isEquipScreen = (bool)Argument;
				}
			}

			PartsButton.gameObject.SetActive( !isEquipScreen );
			yield break;
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		public IObservable<int> ObservableSortKey()
		{
			var list = new List<IObservable<int>>();
			list.Add(PartsButton.onClick());
			list.Add(RealityButton.onClick());
			list.Add(GetButton.onClick());
			list.Add(EffectNumButton.onClick());
			list.Add(EquipButton.onClick());
			list.Add(RankButton.onClick());
			// The close button is also a GearSortCell, so closing emits its Inspector key as well.
			list.Add(CloseButton.onClick());

			return Observable.Merge(list.ToArray())
				.Do( sortkey => onClickButton( sortkey ));
		}

		void onClickButton( int sortKey )
		{
			// The key is not used here, and the dialog closes the same way for every button.
			SingletonBase<ScreenManager>.Instance.CloseDialog(false);
		}
	}
}
