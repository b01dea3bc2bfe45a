/*
 * Builds gear display data from master tables: sprite lookups, effect text, sub-slot states and
 * the rank of each slot. MainSlot and SubSlot wrap one slot's effect, value and rate, and compute
 * their rank once in the constructor through CulRank. CulRank either takes a fixed rank from
 * abs_value or bands the slot's number against a threshold table in GetGearRank. RankText turns a
 * rank into a colored rich-text label.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using JALRAREN.Util;
using DataJson;
using UniRx;
using Datapool;
using Datapool.Staticdata;
using Datapool.Interface;

namespace Codex
{
	public static class GearExtentions
	{
		public static List<GearInfo> HaveGears(this DATAPOOL self)
		{
			// A missing gear list gives null rather than an empty list; each gear_t becomes a new
			// GearInfo.
			if (self.gear == null) return null;

			var ret = new List<GearInfo>();
			foreach (var item in self.gear)
			{
				var gear = new GearInfo(item);
				ret.Add(gear);
			}

			return ret;
		}

		public static UnityEngine.Sprite thumbnail(this Gear_main self)
		{
			// The sprite name comes from the series, and a missing sprite falls back to the dummy
			// sprite.
			var sprite = SpriteLoader.loadSprite("item_gear_"+self.series);
			if(sprite == null)
			{
				sprite = SpriteLoader.loadSprite("item_gear_dummy");
			}
			return sprite;
		}

		public static Sprite typeIcon (this Gear_main self) {
			return SpriteLoader.loadSprite ("g_detail_gearicon0" + self.body_region);
		}

		public static string GearProcText(this Gear_proc self,int procValue,int procRate )
		{
			// describe takes the value as {0} and the rate as {1}.
			return string.Format(self.describe, procValue,procRate);
		}

		public static List<SubSlot> CreateSubSlotData(this gear_subslot_t[] self, int rare, int seriesId) {
			var ret = new List<SubSlot>();
			var list = new List<gear_subslot_t>();
			list.AddRange(self);
			// Pads to three entries with null so that each gear gets three sub slots.
			while (list.Count() != 3) {
				list.Add(null);
			}
			//スロット取得
			var array = list.Indexed();
			// Slots with an index below rare are open: FILL with data, EMPTY without. The rest are
			// LOCK. With rare 2 and one stored slot, the result is FILL, EMPTY, LOCK.
			foreach (var item in array) {
				if (item.Index < rare) {
					var model = item.Element;
					if (model != null) {
						ret.Add(new SubSlot(model, SLOT_STATE.FILL, seriesId));
					}
					else {
						ret.Add(new SubSlot(null, SLOT_STATE.EMPTY, seriesId));
					}
				}
				else {
					ret.Add(new SubSlot(null, SLOT_STATE.LOCK, seriesId));
				}
			}

			return ret;
		}

		/// <summary>
		/// スロットのプロセスからランクを計算
		/// </summary>

		public static CONSTPARAM.ENUM_gear_rank CulRank (this IGearSlot self) {
			var rank = CONSTPARAM.ENUM_gear_rank.NONE;
			var proc = self.GetSdProc ();
			// The rate is graded unless it is 100, in which case the plain value is graded
			// instead.
			var value = self.ProcRate() != 100 ? self.ProcRate() : self.ProcValue();
			if (self.IsMainSlot ()) {
				// Main slots read abs_value and rank_threshold from their own Gear_proc. A nonzero
				// abs_value is taken directly as the rank's enum value.
				rank = proc.abs_value != 0 ? (CONSTPARAM.ENUM_gear_rank)Enum.ToObject (typeof(CONSTPARAM.ENUM_gear_rank), proc.abs_value) : CONSTPARAM.ENUM_gear_rank.NONE;
				if (rank == CONSTPARAM.ENUM_gear_rank.NONE) {
					if (proc.rank_threshold.All (x => x == 0)) {
						CodexUtil.ELog ($"評価テーブルに閾値が設定されていません [Gear_proc ID]{proc.ID}");
						return CONSTPARAM.ENUM_gear_rank.NONE;
					}
					rank = GetGearRank (proc.rank_threshold, value);
				}
			}
			else {
				// Sub slots read abs_value and thresholds from the Gear_rank_table row for this
				// series and proc. With no such row, or all thresholds zero, the error is logged
				// and the rank is NONE.
				var proceTable = proc.GetProcTable (self.SeriesId ());
				rank = proceTable != null && proceTable.abs_value != 0 ? (CONSTPARAM.ENUM_gear_rank)Enum.ToObject (typeof(CONSTPARAM.ENUM_gear_rank), proceTable.abs_value) : CONSTPARAM.ENUM_gear_rank.NONE;
				if (rank == CONSTPARAM.ENUM_gear_rank.NONE) {
					if (proceTable == null || proceTable.rank_threshold.All (x => x == 0)) {
						CodexUtil.ELog ($"評価テーブルに閾値が設定されていません [Gear_proc ID]{proc.ID}");
						return CONSTPARAM.ENUM_gear_rank.NONE;
					}					
					rank = GetGearRank (proceTable.rank_threshold, value);
				}
			}
			return rank;
		}

		private static CONSTPARAM.ENUM_gear_rank GetGearRank(int[] table, int value) {
			// Ranks are sorted by enum value. A value in [table[i], table[i+1]) gives index i+1:
			// with thresholds {0,10,20}, a value of 15 gives index 2 and 5 gives index 1. Reaching
			// the last threshold returns index table.Length, and only an empty table reaches the E
			// fallback.
			var enums = Enum.GetValues(typeof(CONSTPARAM.ENUM_gear_rank)).Cast<CONSTPARAM.ENUM_gear_rank>().OrderBy(x => (int)x).Indexed().ToArray();
			for (int i = 0; i < table.Length; i++) {
				if (i == table.Length - 1) {
					return enums.FirstOrDefault(x => x.Index == i + 1).Element;
				}
				else {
					if (table[i] <= value && table[i + 1] > value) {
						return enums.FirstOrDefault(x => x.Index == i + 1).Element;
					}
				}
			}

			CodexUtil.ELog($"rank table no hit ");
			return CONSTPARAM.ENUM_gear_rank.E;
		}

        public static string RankText(this CONSTPARAM.ENUM_gear_rank rank)
        {
            // Each rank maps to a colored rich-text letter; NONE shows a gray dash and any other
            // value gives an empty string.
            switch(rank)
            {
            case CONSTPARAM.ENUM_gear_rank.NONE:
                return "<color=#737373>―</color>";
            case CONSTPARAM.ENUM_gear_rank.E:
                return "<color=#a6a6a6>E</color>";
            case CONSTPARAM.ENUM_gear_rank.D:
                return "<color=#867dff>D</color>";
            case CONSTPARAM.ENUM_gear_rank.C:
                return "<color=#6cdeff>C</color>";
            case CONSTPARAM.ENUM_gear_rank.B:
                return "<color=#84ff70>B</color>";
            case CONSTPARAM.ENUM_gear_rank.A:
                return "<color=#ffeb45>A</color>";
            case CONSTPARAM.ENUM_gear_rank.S:
                return "<color=#ff6565>S</color>";
			case CONSTPARAM.ENUM_gear_rank.Splus:
				return "<color=#ff6565>S<size=24>+</size></color>";
			default:
                return string.Empty;
            }
        }

		public static Gear_rank_table GetProcTable(this Gear_proc proc, int seriesId) {
			// Returns the first row for this series whose proc_table is this proc's ID, or null
			// when none matches.
			return DATAPOOL.ROOT.Gear_rank_table.Select(x => x.Value).Where(x => x.series == seriesId).FirstOrDefault(x => x.proc_table == proc.ID);
		}
	}

	/// <summary>
	/// Grades one main slot of a gear; a null slot keeps rank NONE and no proc.
	/// </summary>
	public class MainSlot : IGearSlot {
		Gear_proc proc;
		int procValue;
		int gearId;
		public int procRate;
		CONSTPARAM.ENUM_gear_rank rank;

		/// <summary>
		/// SeriesId returns gear_id here, and CulRank does not read it for main slots.
		/// </summary>
		public MainSlot(gear_mainslot_t mainslot_t, int gear_id) {
			gearId = gear_id;
			if (mainslot_t != null) {
				proc = DATAPOOL.ROOT.Gear_proc.findById(mainslot_t.P);
				procValue = mainslot_t.V;
				procRate = mainslot_t.R;
				rank = this.CulRank ();
			}
			else {
				rank = CONSTPARAM.ENUM_gear_rank.NONE;
			}
		}
		public Gear_proc GetSdProc() => proc;
		public int ProcValue() => procValue;
		public int ProcRate() => procRate;
		public int SeriesId() => gearId;
		public string ProcValueText() => proc.GearProcText(procValue, procRate); 
		public string rankText() => rank.RankText();
		public bool IsMainSlot() => true;
		public SLOT_STATE SlotState() => SLOT_STATE.FILL;
		public CONSTPARAM.ENUM_gear_rank SlotRank() => rank;
	}

	/// <summary>
	/// Grades one sub slot. Its state comes from CreateSubSlotData and its SeriesId from the gear's
	/// series, which CulRank uses to find the rank table.
	/// </summary>
	public class SubSlot : IGearSlot {
		Gear_proc proc;
		SLOT_STATE state;
		int procValue;
		int gearId;
		public int procRate;
		CONSTPARAM.ENUM_gear_rank rank;
		
		public SubSlot(gear_subslot_t subslot_t, SLOT_STATE _state, int gear_id) {
			gearId = gear_id;
			state = _state;
			if (subslot_t != null)
			{
				proc = DATAPOOL.ROOT.Gear_proc.findById(subslot_t.P);
				procValue = subslot_t.V;
				procRate = subslot_t.R;
				rank = this.CulRank();
			}
			else
			{
				rank = CONSTPARAM.ENUM_gear_rank.NONE;
			}
		}
		public Gear_proc GetSdProc() => proc;
		public int ProcValue() => procValue;
		public int ProcRate() => procRate;
		public int SeriesId() => gearId;
		public string ProcValueText() => proc.GearProcText(procValue, procRate);
		public string rankText() => rank.RankText();
		public bool IsMainSlot() => false;
		public SLOT_STATE SlotState() => state;
		public CONSTPARAM.ENUM_gear_rank SlotRank() => rank;
	}
}
