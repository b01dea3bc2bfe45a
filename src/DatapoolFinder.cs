/*
 * Extension methods that look up static game-data tables by the decimal string of an integer ID,
 * and filter ability tables by series, proc or type. Lookups use the dictionary indexer, so a
 * missing key throws; only the Item lookup returns null for unknown IDs. Several lookups also
 * return null for a null table.
 */
using System.Linq;
using System.Collections.Generic;
using Datapool.Staticdata;

public static class DatapoolFinder
{
	public static Ability[] findbySeries(this Dictionary<string, Ability> self, int series)
	{
		// A zero or negative series returns an empty array without scanning the table.
		if ( series <= 0 )
			return new Ability[0];
		var found = self.Values.Where(o=>o.series == series).ToArray();
		return found.ToArray();
	}
	public static Player_guardian findbyID(this Dictionary<string, Player_guardian> self, int ii)
	{
		if ( self == null )
			throw new jalraren.battle.v20150427.tinyError("data Player_guardian is null");
		
		// The key is the decimal text of ii, so 42 looks up "42".
		return self[ii.ToString()];
	}
	public static Enemy_guardian findbyID(this Dictionary<string, Enemy_guardian> self, int id)
	{
		return self[id.ToString()];
	}

	public static Areawave findbyArea(this Dictionary<string, Areawave> self, int area)
	{
		return self[area.ToString()];
	}

	public static Areainfo findbyArea(this Dictionary<string, Areainfo> self, int area)
	{
		if ( self == null )
			return null;
		return self[area.ToString()];
	}

	public static Enemypattern findbyPID(this Dictionary<string, Enemypattern> self, int patid)
	{
		if ( self == null )
			return null;
		return self[patid.ToString()];
	}
	public static Enemygroup findbyID(this Dictionary<string, Enemygroup> self, int id)
	{
		if ( self == null )
			return null;
		return self[id.ToString()];
	}
	public static Item findbyID(this Dictionary<string, Item> self, int id)
	{
		// Checks the key before indexing, so an unknown ID yields null rather than an exception.
		if ( self == null || !self.ContainsKey(id.ToString()) )
			return null;
		return self[id.ToString()];
	}

	public static int[] findAsProc(this Dictionary<string, Ability> self, int proc)
	{
		return
		(
			from ab in self.Values
			where ab.proc == proc
			select ab.ID
		).ToArray();
	}
	public static int[] findAsType(this Dictionary<string, Ability> self, int type)
	{
		return
		(
			from ab in self.Values
			where ab.type == type
			select ab.ID
		).ToArray();
	}

	public static bool is_already_awaken( this Ability self )
	{
		// Counts as already awakened only with no awakening rate left and awk_id equal to its own
		// series; can_awaken requires the reverse of both.
		return self.awk_rate == 0 && self.awk_id == self.series;
	}
	public static bool can_awaken( this Ability self )
	{
		return self.awk_rate > 0 && self.awk_id != self.series;
	}
}
