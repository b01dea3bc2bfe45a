/*
 * Manages the battle's compact action log: it resets the log, converts timeline entries into
 * dataCVL records and appends them, and flattens the log into a plain int sequence for storage.
 * Records are appended in timeline order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using nn.battle;
using jalraren.utility;
namespace jalraren.battle.v20150427 {
	public static class avoidcheatlogs {
		public static void rewindCVL(this BattleCorePP self) {
		}
		public static void resetCVL(this BattleCorePP self) {
			self.gamedata.all_log=new List<dataCVL>();
		}

		/// <summary>
		/// Lazily concatenates each record's four serialized ints; a null list yields nothing.
		/// </summary>
		internal static IEnumerable<int> ToInt(this List<dataCVL> self) {
			if(self==null) {
				yield break;
			}
			foreach(var datum in self) {
				int[] chunk=datum.serialize();
				foreach(var item in chunk) {
					yield return item;
				}
			}
		}
		internal static int[] serialize(this List<dataCVL> self) {
			
			return self.ToInt().ToArray();
		}
		public static void injectCVL(this BattleCorePP self, JALRARENTimeLine[] current_TL) {
			if(current_TL==null || current_TL.Length==0) {
				return ;
			}
			// A null log means logging is off, so nothing is imported.
			if(self.gamedata.all_log==null) {
				return ;
			}
			List<dataCVL> ob1=new List<dataCVL>();

			foreach(var line in current_TL) {
				if(dataCVL.is_importable(line)) {
					ob1.AddRange(dataCVL.convert(line));
				}
			}
			foreach(var datum in ob1) {
				// Skips a record whose text equals the last stored one, so a repeated import of
				// the same tail adds no duplicates.
				if(self.gamedata.all_log.Count()>0 && datum.ToString()==self.gamedata.all_log.Last().ToString()) {
					continue;
				}
				self.gamedata.all_log.Add(datum);
			}
		}
	}
}
