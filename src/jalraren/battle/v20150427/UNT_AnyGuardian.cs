/*
 * Base class for guardians. Subclasses supply the identity, ownership, resistance, AI and ability
 * fields. hp, sp, mp and their raw maxima are kept in an untamper_3 store rather than in plain
 * fields, and each is read and written by its _fields index.
 */
using Datapool.Staticdata;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace jalraren.battle.v20150427
{
	public abstract class UNT_AnyGuardian
	{
		public abstract int data_id { get; set; }
		public abstract int order { get; set; }
		public abstract int maxhp { get; }
		public abstract int maxmp { get; }
		public abstract string owner { get; set; }
		public abstract int[] abnresist { get; set; }
		public abstract int is_boss { get; set; }
		public abstract int ai_mode { get; set; }
		public abstract List<int> ability_has { get; set; }

#region en/decoder
		/// <summary>
		/// Six slots, one for each _fields member before the trailing ___.
		/// </summary>
		internal untamper_0 untamper = new untamper_3 (6);
		protected UNT_AnyGuardian ()
		{
		}
		public virtual int hp { 		get { return untamper.get ((int)_fields.HP); } 		set { untamper.put ((int)_fields.HP, value); } 		}
		public virtual int rawmaxhp { 		get { return untamper.get ((int)_fields.RAWMAXHP); } 		set { untamper.put ((int)_fields.RAWMAXHP, value); } 		}
		public virtual int rawmaxmp { 		get { return untamper.get ((int)_fields.RAWMAXMP); } 		set { untamper.put ((int)_fields.RAWMAXMP, value); } 		}
		/// <summary>
		/// maxsp reads and writes the RAWMAXSP slot; maxhp and maxmp are separate abstract members,
		/// not these raw slots.
		/// </summary>
		public virtual int maxsp { 		get { return untamper.get ((int)_fields.RAWMAXSP); } 		set { untamper.put ((int)_fields.RAWMAXSP, value); } 		}
		public virtual int sp { 		get { return untamper.get ((int)_fields.SP); } 		set { untamper.put ((int)_fields.SP, value); } 		}
		public virtual int mp { 		get { return untamper.get ((int)_fields.MP); } 		set { untamper.put ((int)_fields.MP, value); } 		}
		/// <summary>
		/// The member order sets the slot indices, HP at 0 through RAWMAXMP at 5.
		/// </summary>
		protected enum _fields : int
		{
			HP,
			RAWMAXHP,
			SP,
			RAWMAXSP,
			MP,
			RAWMAXMP,
			___}
#endregion
}
}
