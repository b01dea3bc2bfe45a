using System.Linq;

namespace jalraren.battle.v20150427
{
	/// <summary>
	/// Battle items (item_t 8) take effect at once on the living guardians of the member who
	/// caught them.
	/// </summary>
	public partial class BattleCorePP
	{
		internal void raiseSPcauseCatchOrbs(string to_user, int orbs)
		{
			foreach (var g in gamedata.player.by_owner(to_user).Where(o => o.is_live()))
				g.sp_up(orbs);
		}

		internal void raiseHPcauseCatchItems(string to_user, _UU_dropItems item)
		{
			var sd = DatapoolFinder.findbyID(DATAPOOL.ROOT.Item, item.item_id);
			foreach (var g in gamedata.player.by_owner(to_user).Where(o => o.is_live()))
				g.healproc(sd.hp_volume * item.item_num);
		}

		internal void raiseMPcauseCatchItems(string to_user, _UU_dropItems item)
		{
			var sd = DatapoolFinder.findbyID(DATAPOOL.ROOT.Item, item.item_id);
			foreach (var g in gamedata.player.by_owner(to_user).Where(o => o.is_live()))
				g.mp_up(sd.mp_volume * item.item_num);
		}
	}
}
