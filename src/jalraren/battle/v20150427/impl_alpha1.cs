using System.Collections.Generic;
using System.Linq;

namespace jalraren.battle.v20150427
{
	/// <summary>
	/// What a beaten enemy leaves behind. A drop is put in every member's dropping_items, each
	/// member catching their own copy (BattleCorePP.catchDroppedItems); uncaught, it is gone when
	/// the next half begins.
	/// </summary>
	internal static class impl_alpha1
	{
		/// <summary>
		/// Rolls the drop table of the beaten enemy's slot in the current enemy group (by0 for slot
		/// 0 … by3 for slot 3): each row drops on its own chance of rate in 100.
		/// </summary>
		internal static void determineDrops(BattleCorePP self, int who, out CDXdropitem[] drops)
		{
			var group = DatapoolFinder.findbyID(DATAPOOL.ROOT.Enemygroup, (int)self.gamedata.enemygroup_id);
			IEnumerable<(int itemid, int num, int rate, int type)> table = null;
			switch (who) {
			case 0: table = group.by0?.Select(o => (o.itemid, o.num, o.rate, o.type)); break;
			case 1: table = group.by1?.Select(o => (o.itemid, o.num, o.rate, o.type)); break;
			case 2: table = group.by2?.Select(o => (o.itemid, o.num, o.rate, o.type)); break;
			case 3: table = group.by3?.Select(o => (o.itemid, o.num, o.rate, o.type)); break;
			}
			var found = new List<CDXdropitem>();
			foreach (var row in table ?? Enumerable.Empty<(int, int, int, int)>()) {
				if (!BattleCorePP.unimportant.Percentage(row.rate))
					continue;
				var drop = new CDXdropitem {
					drop_id = next_drop_id(self),
					item_type = row.type,
					item_id = row.itemid,
					item_num = row.num,
				};
				hand_out(self, drop);
				found.Add(drop);
			}
			drops = found.ToArray();
		}

		/// <summary>
		/// A quest enemy (is_quest) also drops the stage's quest items: the REWARD_QUEST rows of its
		/// Areainfo reward table, each on its own chance of per in 100.
		/// </summary>
		internal static void proc_quest_item_dropping(BattleCorePP self, int who, IAnyGuardian guardian)
		{
			var enemy = guardian as EnemyGuardian;
			if (enemy == null || enemy.is_quest != true)
				return;
			var area = DatapoolFinder.findbyArea(DATAPOOL.ROOT.Areainfo, self.stage_id);
			if (area == null || area.reward == null)
				return;
			foreach (var row in area.reward.Where(o => o.type == (int)CONSTPARAM.ENUM_reward_type.REWARD_QUEST)) {
				if (!BattleCorePP.unimportant.Percentage(row.per))
					continue;
				var drop = new CDXdropitem {
					drop_id = next_drop_id(self),
					item_type = row.type,
					item_id = row.item,
					item_num = row.num,
				};
				hand_out(self, drop);
				self.__timeline.builder(guardian, CDXstorytype.ITEM_DROP, drop.drop_id, null, new JALRARENTimeLine.detail {
					item_id = drop.item_id,
					item_num = drop.item_num,
					item_type = drop.item_type,
					is_quest = true,
				}).Append();
			}
		}

		/// <summary>
		/// A drop id not handed out before in this battle (the 3D drops are kept by id, and the
		/// uncaught and the caught gold are not held after their half).
		/// </summary>
		static int next_drop_id(BattleCorePP self)
		{
			return ++self.gamedata.last_drop_id;
		}

		static void hand_out(BattleCorePP self, CDXdropitem drop)
		{
			foreach (var member in self.gamedata.takeitems.Values) {
				member.dropping_items.Add(new _UU_dropItems {
					drop_id = drop.drop_id,
					item_t = drop.item_type,
					item_id = drop.item_id,
					item_num = drop.item_num,
					rarity = drop.rarity,
					got = false,
				});
			}
		}
	}

	public static class UU_dropItems_misc
	{
		/// <summary>
		/// The caught items as the result lists them; q is the drop id.
		/// </summary>
		public static ResultItemInfo[] convert_dropItems(this _UU_dropItems[] self)
		{
			return self.Select(o => new ResultItemInfo {
				q = o.drop_id,
				item_t = o.item_t,
				item_id = o.item_id,
				item_num = o.item_num,
				rarity = o.rarity,
			}).ToArray();
		}
	}
}
