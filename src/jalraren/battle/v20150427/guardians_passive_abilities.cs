/*
 * Moves a guardian's lasting abilities out of its ability list into its effect lists at install
 * time, team-wide or per guardian. Each positive id is looked up in static data, and only the
 * first match is used. Abilities that must stay, being passive or of trigger type 10, go to buff
 * when of type 2 or to reinforce when of type 3 or 12, and are then removed from ability_has.
 * liveEffects holds one running effect and its live countdown; PP_targettingIterator wraps a
 * guardian for targeting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace jalraren.battle.v20150427
{
	internal static class guardians_passive_abilities
	{
		/// <summary>
		/// Abilities with these procs are never infinite, even when trigger type or passive would
		/// make them so.
		/// </summary>
		static readonly int[] not_infinity = new int[]{ 502, 501 };

		public static void installPassiveAbilities(this AnyTeam self)
		{
			foreach (var it in self.enumAllGuardians()){
				var self1 = it as OAnyGuardian;
				self1.installPassiveAbilities();
			}
		}

		internal static bool is_need_stay (this Datapool.Staticdata.Ability sdata)
		{
			return (sdata.is_passive==1 || sdata.trigger_type==10)
				;
		}

		internal static bool is_mustbe_invisible(this Datapool.Staticdata.Ability sdata)
		{
			return (sdata.trigger_type==10 || sdata.trigger_type==101 
				|| sdata.is_passive==1)
				;
		}

		internal static bool is_mustbe_infinity (this Datapool.Staticdata.Ability sdata)
		{
			var res = (sdata.trigger_type==100 || sdata.trigger_type==101 || sdata.is_passive==1);
			if (not_infinity.Any (x => x == sdata.proc)) {
				res = false;
			}
			// An ability that stays infinite must have live of at least 10, or this throws.
			if (res && sdata.live<10)
			{
				throw new Exception ("ability trigger without live");
			}
			return res;
		}

		/// <summary>
		/// Installs the passive abilities.
		/// </summary>
		/// <param name="self">Self.</param>
		public static void installPassiveAbilities(this OAnyGuardian self)
		{
			List<int> list = new List<int> ();

			for(int i=0,m=self.ability_has.Count;i<m;i++)
			{
				var ability_id = self.ability_has[i];
				// Non-positive ids and ids with no static data are skipped.
				if (ability_id <= 0) {
					continue;
				}
				var sdata_set = DatapoolFinder.findbySeries (DATAPOOL.ROOT.Ability, ability_id);
				if (sdata_set.Length == 0)
				{
					continue;
				}

				var sdata = sdata_set [0];
				if (sdata.is_need_stay())
				{
					// Types other than 2, 3 and 12 stay in ability_has.
					switch(sdata.type)
					{
					case 2:
						self.ability_effect_add (self.buff, sdata, 0);
						list.Add (ability_id);
						continue;
					case 3:
					case 12:
						self.ability_effect_add (self.reinforce, sdata);
						list.Add (ability_id);
						continue;
					}
				}

			}
			// Removal waits until after the indexed loop so the cached count m stays valid; each
			// Remove deletes one occurrence of the id.
			list.Reverse ();
			foreach (var it in list) {
				self.ability_has.Remove (it);
			}
		}
	}

	/// <summary>
	/// ability effect currently
	/// </summary>
	public class liveEffects
	{
		public int ability{ get; set; }
		public int[] abilityspec{ get; set;}
		public sbyte? percent{ get; set; }
		internal int percent_int {
			get {
				sbyte? a = this.percent;
				// A null percent reads as 0; the setter narrows to sbyte, so only values from -128
				// to 127 read back unchanged.
				int b = ((a == null) ? 0 : ((int)a.Value));
				return b;
			}
			set {
				this.percent = new sbyte? ((sbyte)value);
			}
		}
		public int live{ get; set; }
		public bool passive{ get; set;}
		public bool infinity{ get; set;}
		public bool visibility{ get; set;}
		public int?  trigger_type{ get; set; }
		internal CONSTPARAM.ENUM_trigger_type __trigger {
			get {
				// Throws InvalidOperationException when trigger_type is null.
				return (CONSTPARAM.ENUM_trigger_type) this.trigger_type.Value;
			}
		}

		public void forget ()
		{
			// A live of -1 makes is_effective false; a live of 0 is still effective.
			this.live = -1;
		}
		public bool is_effective()
		{
			return (live >= 0);
		}

		public int[] export()
		{
			return new int[]{ ability, live };
		}

		internal bool is_expireable()
		{
			return (passive==false && infinity==false);
		}

		internal bool is_expire_now ()
		{
			// This is true for ability 7 or -1 with live 0 when the effect is neither infinite nor
			// passive; it is false for ability 0.
			return (ability > 0 || ability == -1) && (infinity == false && passive==false && live <= 0);
		}

		public bool is_icon_visible()
		{
			return (ability > 0 && visibility);

		}
	}

	internal class PP_targettingIterator
	{
		public bool iscenter {
			get;
			set;
		}

		internal int order {
			get { return gd.order; }
		}

		internal int sw {
			get { 
				// sw is 0 for the center slot and 1 for any other.
				return (iscenter) ? 
					0 : 
					1; 
			}
		}

		public int hp {
			get { return gd.hp; }
			// The getter reads hp, but the setter writes mod_hp.
			set { gd.mod_hp = value; }
		}

		internal int maxhp {
			get { return gd.maxhp; }
		}

		public IAnyGuardian gd {
			get;
			set;
		}
	}

}
