using System.Collections.Generic;
using Datapool.Staticdata;
using System.Linq;


namespace jalraren.battle.v20150427
{
	//----------------------------------------
	public class awaken_ability
	{
		public awaken_ability ()
		{
		}

		public awaken_ability (int ability_id)
		{
			this.series = new List<int> { ability_id };
		}

		//CURRENT
		public List<int> series { get; set; }

		public int awk_level { 
			get {
				// Zero for a single id, one after one awakening; a null series counts as zero.
				return series != null ? series.Count () - 1 : 0;
			}
		}

		public int percent { get; set; }
		//UIのバツカバー用
		public bool maybe_awaken { get; set; }

		public int awake_to { get; set; }

		public int consume_mp { get; set; }

		public disturb_type d_type { get; set; }

		public bool is_suspend { get; set; }

		/// <summary>
		/// What an ability does, by its type (Ability.type; the numbers of CONSTPARAM.ENUM_ability_type
		/// where that has them: 1 heals a share of maxhp, 8 heals a share of the damage just dealt,
		/// 10 applies its proc at once, 12 acts on the dead).
		/// </summary>
		public enum EffecttType
		{
			DAMAGE = 0,
			DECADANCE = 1,
			POSITIVE_BUFFER = 2,
			POSITIVE_REINFORCER = 3,
			NAGATIVE_DEBUFFER = 4,
			NAGATIVE_INFECTIOUS = 5,
			WEATHER = 6,
			CONFUSION = 7,
			HEAL = 8,
			BATTLESTYLE = 9,
			NAGATIVE_DEBUFFER_MEGA = 10,
			DARKEN = 11,
			AWAKENING = 12,
			LEARNING = 13,
			APPLY_PROC = 14,
		}

		public enum disturb_type
		{
			NONE = 0,
			BASIC = 1,
			PHYSICAL = 2,
			MAGICAL = 3,
			HEAL = 4,
			SPECIAL = 5
		}

		/// <summary>
		/// Awakening needs a chance above zero and a target that differs from the current id.
		/// </summary>
		public bool is_awakable ()
		{
			bool is_awakable = percent > 0 && //
				awake_to > 0 && //
				awake_to != series [0];
			return is_awakable;
		}

		public override string ToString ()
		{
			return string.Format ("[ability: series={0}/{5} => {4}, awk_level={1}, rate={2}% => {3} ]", series [0], awk_level, percent, maybe_awaken, awake_to, d_type
			);
		}

		public int sp { get; set; }
	}
}
