/*
 * Exceptions and a small record for ability handling: NotHaveAbility carries only a message,
 * __bounceHappen carries who used which ability, and newtargetting pairs a position with a
 * centering flag.
 */
using System;

using Datapool.Staticdata;


namespace jalraren.battle.v20150427
{
	public class NotHaveAbility:Exception
	{
		public NotHaveAbility (string msg) : base (msg)
		{
		}

	}
	
	internal sealed class __bounceHappen : Exception
	{
		public CDXsidecode from_team;

		public int new_ability_id = -1;

		public int from_who = -1;

		public Ability sdata;

		public AnyTeam target_team_ob;

		public int target_to = -1;

		public CDXTLbuilder.wJALRARENTimeLine export_as_use (CDXTLbuilder __timeline)
		{
			// A from_who still at its -1 default means no user was set, so no timeline entry is
			// built.
			if (from_who == -1) {
				return null;
			}
			var wCDXTL = __timeline.builder (CDXstorytype.ABILITY_USE);
			wCDXTL.data.side = from_team;
			wCDXTL.data.who = from_who;
			wCDXTL.data.what = sdata.ID;
			wCDXTL.data.ability_id = sdata.ID;
			return wCDXTL;
		}
	}
	
		public class newtargetting
		{
		public int pos;
		public bool centering;
	}
}
