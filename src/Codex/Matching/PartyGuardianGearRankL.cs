/*
 * Builds the large gear-rank panel for one matching-room guardian. SetData destroys the old cells
 * and clones one cell per slot type in a fixed order. It gives every cell a default label, then
 * marks the slots the guardian can use as open or reborn-locked. Last, it overwrites each cell
 * whose type matches an equipped gear with that gear's name and total rank. Each call rebuilds the
 * panel from scratch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;

namespace Codex.Matching
{
	/// <summary>
	/// ParyInfomationCellのGearの表示
	/// </summary>
	public class PartyGuardianGearRankL : MonoBehaviour
	{
		[SerializeField] private GameObject Container;
		[SerializeField] private GameObject GearRankLCell;
		private static readonly int RankCellNum = 5;
		/// <summary>
		/// Order matters: cells 3 (RING) and 4 (NECKLE) are the ones checked against the two
		/// reincarnation thresholds below.
		/// </summary>
		private static readonly int[] GearSlotType =  {(int)CONSTPARAM.ENUM_gear_slot_type.WEAPON,
			(int)CONSTPARAM.ENUM_gear_slot_type.BRACELET, 
			(int)CONSTPARAM.ENUM_gear_slot_type.HELMET, 
			(int)CONSTPARAM.ENUM_gear_slot_type.RING, 
			(int)CONSTPARAM.ENUM_gear_slot_type.NECKLE};
		private List<MatchingGearRankCellL> geraRankCellLList = new List<MatchingGearRankCellL>();

		public void SetData(MatchingRoomInfoGuardian guardian)
		{
			geraRankCellLList.Clear();

			//表示されている装備アイコンを削除
			Container.Children().Destroy(false);

			// Usable slot count is 0 when gear_lv[0] is below not_gear and _03+1 otherwise. A
			// gear_equip_reincarnation[0] other than -1 overrides both and gives the full count.
			int gearCount = 0;
			if (guardian.sdata.gear_lv[0] >= (int)CONSTPARAM.ENUM_SLOT.not_gear)
			{
				gearCount = ((int)CONSTPARAM.ENUM_SLOT._03+1);
			}
			if (guardian.sdata.gear_equip_reincarnation[0] != -1)
			{
				gearCount = (int)CONSTPARAM.ENUM_SLOT.count;
			}


			// 枠作成
			for (int i = 0; i < RankCellNum; i++)
			{
				// Container.Add clones the GearRankLCell template as a child of Container; Type
				// fixes which equipped gear may fill the cell later.
				var cell = Container.Add(GearRankLCell);
				cell.name = "MatchingGearRankCellL_" + (i + 1);
				cell.SetActive(true);
				var item = cell.GetComponent<MatchingGearRankCellL>();
				item.Type = GearSlotType[i];
				geraRankCellLList.Add(item);
			}


			//初期化
			foreach (var cell in geraRankCellLList)
			{
				cell.SetData(TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MATCHING_A_20), GearExtentions.RankText(CONSTPARAM.ENUM_gear_rank.NONE), true, false);
				cell.gameObject.SetActive(true);
			}

			//リボーンしていたらリボーン枠の装備欄を鍵枠にする
			foreach (var cell in geraRankCellLList.Indexed())
			{
				bool IsReincarnation = false;
				string name = string.Empty;
				// Cells at or beyond gearCount keep the default look from the loop above.
				if (cell.Index < gearCount)
				{
					// Labels and locks are set only with the full slot count; otherwise name stays
					// empty and the cell is unlocked. Cells 0–2 keep threshold 0. Example:
					// thresholds {1, 2} with reborn count 1 leave cell 3 open (A_21) and lock cell
					// 4 (A_22).
					if (gearCount == (int)CONSTPARAM.ENUM_SLOT.count)
					{

						int reincarnation = 0;
						if (cell.Index == 3)
						{
							reincarnation = guardian.sdata.gear_equip_reincarnation[0];
						}
						if (cell.Index == 4)
						{
							reincarnation = guardian.sdata.gear_equip_reincarnation[1];
						}
						if (guardian.PInfo.RebornCountRP.Value < reincarnation)
						{
							IsReincarnation = true;
							name = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MATCHING_A_22);
						}
						else
						{
							IsReincarnation = false;
							name = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MATCHING_A_21);
						}
					}
					cell.Element.SetData(name, GearExtentions.RankText(CONSTPARAM.ENUM_gear_rank.NONE), false, IsReincarnation);
				}
			}



			// Runs after the lock pass, so a matching equipped gear replaces any label or lock a
			// cell got, even on cells beyond gearCount.
			var gears = guardian.PInfo.EquipGears();
			foreach (var cell in geraRankCellLList.Indexed())
			{
				if (!gears.NullOrEmpty())
				{
					// Only the first gear of each PartsType is used; a cell with no match keeps
					// its earlier state.
					var gear = gears.FirstOrDefault(g => g.PartsType == cell.Element.Type);
					if (gear != null)
					{
						cell.Element.SetData(gear.Name, gear.TotalRankText, false, false);
					}

				}
			}
		}
	}
}
