/*
 * Fills a gear slot cell with a localized label that tells a main slot from a sub slot, and with
 * the slot's rank text.
 */
using DG.Tweening;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
	public class GearRankCell : Object2D
	{
		[SerializeField]
		Text SlotTypeText;
		[SerializeField]
		Text RankText;

		public void SetData (IGearSlot data)
		{
			SlotTypeText.text = TextLocalize.GetLocalizeText (data.IsMainSlot () ? CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_S_MAIN : CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_S_SUB);
			RankText.text = data.rankText ();
		}
	}
}
