/*
 * Adds Dropped to arrays of result items. It lazily maps each entry's item_id, item_t, item_num
 * and rarity into a CodexRewardData, keeping array order.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using jalraren;
using jalraren.battle.v20150427;
using Datapool.Staticdata;

namespace Codex
{
	public static class ResultInfoExtension
	{
		public static System.Collections.Generic.IEnumerable<CodexRewardData> Dropped( this ResultItemInfo[] self )
		{
			return self.Select( d => new CodexRewardData(d.item_id,d.item_t,d.item_num,d.rarity) );
		}
	}
} // end of namespace Codex
