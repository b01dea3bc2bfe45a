/*
 * Small variant of the guardian gear-rank panel. It follows the same rebuild order, slot count and
 * reborn-lock rules as PartyGuardianGearRankL. Its cells show only a rank text and a lock state,
 * with no item name.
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
	public class PartyGuardianGearRankS : MonoBehaviour
	{
		[SerializeField] private GameObject Container;
		[SerializeField] private GameObject GearRankSCell;
		private static readonly int RankCellNum = 5;
		private static readonly int[] GearSlotType =  {(int)CONSTPARAM.ENUM_gear_slot_type.WEAPON,
			(int)CONSTPARAM.ENUM_gear_slot_type.BRACELET, 
			(int)CONSTPARAM.ENUM_gear_slot_type.HELMET, 
			(int)CONSTPARAM.ENUM_gear_slot_type.RING, 
			(int)CONSTPARAM.ENUM_gear_slot_type.NECKLE};
		private List<MatchingGearRankCellS> geraRankCellSList = new List<MatchingGearRankCellS>();

		public void SetData(MatchingRoomInfoGuardian guardian)
		{
			geraRankCellSList.Clear();

			//表示されている装備アイコンを削除
			Container.Children().Destroy(false);

			// Usable slot count is 0, or _03+1 when gear_lv[0] reaches not_gear. It becomes the
			// full count whenever a first reincarnation threshold is set (not -1).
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
				// Clones the template under Container; the cell's Type, taken from GearSlotType by
				// index, decides which equipped gear can fill it later.
				var cell = Container.Add(GearRankSCell);
				cell.name = "MatchingGearRankCellS_" + (i + 1);
				cell.SetActive(true);
				var item = cell.GetComponent<MatchingGearRankCellS>();
				item.Type = GearSlotType[i];
				geraRankCellSList.Add(item);
			}


			//初期化
			foreach (var cell in geraRankCellSList)
			{
				// Default state for every cell: empty rank text, with the flags set to true and
				// false.
				cell.SetData(string.Empty, true, false);
				cell.gameObject.SetActive(true);
			}

			//リボーンしていたらリボーン枠の装備欄を鍵枠にする
			foreach (var cell in geraRankCellSList.Indexed())
			{
				bool IsReincarnation = false;
				if (cell.Index < gearCount)
				{
					// Only with the full count are cells 3 and 4 compared with reincarnation
					// thresholds [0] and [1]. A reborn count below the threshold locks the cell;
					// cells 0–2 use threshold 0.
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
						}
						else
						{
							IsReincarnation = false;
						}
					}
					cell.Element.SetData(GearExtentions.RankText(CONSTPARAM.ENUM_gear_rank.NONE), false, IsReincarnation);
				}
			}


			// Applied last, so an equipped gear's total rank replaces any default or lock,
			// whatever gearCount is.
			var gears = guardian.PInfo.EquipGears();
			foreach (var cell in geraRankCellSList.Indexed())
			{
				if (!gears.NullOrEmpty())
				{
					var gear = gears.FirstOrDefault(g => g.PartsType == cell.Element.Type);
					if (gear != null)
					{
						cell.Element.SetData(gear.TotalRankText, false, false);
					}
				}
			}
		}
	}
}
