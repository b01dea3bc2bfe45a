/*
 * Filters the static room-rule table down to the rules whose condition type equals the given enum
 * value; the query is lazy and reads the table each time it is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Datapool.Staticdata;
using CONSTPARAM.Roomrule;

namespace Codex.Matching {

	/// <summary>
	/// マッチング設定インターフェース
	/// </summary>
    public class IMatching {

		/// <summary>
		/// ルールタイプから対象ルールを絞り込んで返す
		/// </summary>
		/// <returns>The rules.</returns>
		/// <param name="type">Type.</param>
        public IEnumerable<Roomrule> rules (ENUM_room_condition_type type) {
            return
                from rule in DATAPOOL.ROOT.Roomrule.Values
                where rule.room_condition_type == (int)type
                select rule;
        }
    }
}
