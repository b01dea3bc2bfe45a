/*
 * Maps a rule define id to its button label by taking the first rule in the sequence whose
 * define_id matches.
 */
using System.Collections.Generic;
using System.Linq;

using Datapool.Staticdata;

namespace Codex.Matching {
    public static class MatchingExtension {

		/// <returns>The text.</returns>
		/// <param name="rules">Rules.</param>
		/// <param name="id">Identifier.</param>
        public static string toText (this IEnumerable<Roomrule> rules, int id) {
            return rules.FirstOrDefault (rule => rule.define_id == id).button_text;
        }
    }
}
