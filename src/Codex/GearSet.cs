/*
 * Fills one gear's panel with its name, main slot text and rank, total rank and icons, then fills
 * each sub slot cell in array order from gearSubProc, which needs at least as many entries as
 * SubSlots.
 */
using CodexInfoParam;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

namespace Codex
{
	public class GearSet : Object2D {
		const int INHERITANCE_SCREEN = 0;
		const int BASE_SET = 1;

		[SerializeField] Text GearName;
		[SerializeField] Text MainSlotExplain;
		[SerializeField] Text MainSlotRank;
		[SerializeField] Text TotalRank;
		[SerializeField] Image TypeIcon;
		[SerializeField] Image GearIcon;

		[SerializeField] GearSlotCell[] SubSlots;

		private int type;

		public void SetData( GearInfo info, int type = INHERITANCE_SCREEN, int index = -1)
		{
			this.type = type;
			GearName.text = info.Name;

			MainSlotExplain.text = info.gearMainProc.ProcValueText();

			TypeIcon.sprite = info.gearMain.typeIcon();
			GearIcon.sprite = info.gearMain.thumbnail();
			MainSlotRank.text = info.gearMainProc.rankText();

			TotalRank.text = info.TotalRankText;

			foreach( var slot in SubSlots.Indexed() )
			{
				var data = info.gearSubProc[slot.Index];
				// index goes to every cell, and only the cell whose own index matches it is
				// highlighted.
				slot.Element.Create(info, data, ButtonEnable(data.SlotState()), index);
			}
		}

		/// <summary>
		/// Type 0 disables every slot button. Otherwise filled slots are enabled, empty ones only
		/// for type 1, and locked ones never.
		/// </summary>
		bool ButtonEnable(SLOT_STATE state)
		{
			if( type == INHERITANCE_SCREEN )
			{
				return false;
			}

			switch (state)
			{
				case SLOT_STATE.FILL:
					return true;
				case SLOT_STATE.EMPTY:
					return type == BASE_SET;
				case SLOT_STATE.LOCK:
				default:
					return false;
			}
		}
	}
}
