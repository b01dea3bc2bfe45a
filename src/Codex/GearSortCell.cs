/*
 * Sort button cell whose click stream emits its serialized sort key; the Inspector context menu
 * items set that key.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

namespace Codex
{
	public class GearSortCell : MonoBehaviour {
		[ContextMenuItem("sortParts","sortParts")]
		[ContextMenuItem("sortRarity", "sortRarity")]
		[ContextMenuItem("sortGet", "sortGet")]
		[ContextMenuItem("sortEffectNum", "sortEffectNum")]
		[ContextMenuItem("sortEquip", "sortEquip")]
		[ContextMenuItem("sortRank", "sortRank")]
		[ContextMenuItem("sortNone", "sortNone")]
		[SerializeField] int sortkey = 1;

		void Start () {
		
		}

		/// <summary>
		/// Needs a Button on the same object. The key is read at click time, so a later change is
		/// reported.
		/// </summary>
		public IObservable<int> onClick()
		{
			return GetComponent<Button>().OnClickAsObservable()
				.Select( _ => sortkey);
		}

		void sortParts()
		{
			sortkey = 1;
		}

		void sortRarity()
		{
			sortkey = 2;
		}

		void sortGet()
		{
			sortkey = 3;
		}

		void sortEffectNum()
		{
			sortkey = 4;
		}

		void sortEquip()
		{
			sortkey = 5;
		}

		void sortRank()
		{
			sortkey = 6;
		}

		void sortNone()
		{
			// -1 is the only key set here outside the range 1 to 6.
			sortkey = -1;
		}
	}
}
