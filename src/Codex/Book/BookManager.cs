/*
 * Groups player guardian records by home area into a shared static dictionary; Split must run
 * before getAreaGuardian, which reads what Split last built.
 */
using System.Collections.Generic;
using System.Linq;
using Datapool;
using Datapool.Staticdata;

namespace Codex.Book {

	public class BookManager
	{
		#region member
		static Dictionary<int, Player_guardian[]> bookDictionary = new Dictionary<int, Player_guardian[]>();

		#endregion

		#region function
		/// <summary>
		///  ガーディアンデータを居住地ごとに分ける
		/// </summary>
		public static void Split()
		{
			bookDictionary.Clear();
			// Records with dictionary_id 0 are left out, and the dictionary_id order carries over
			// into every area's array.
			Player_guardian[] playerGuardians = DATAPOOL.ROOT.Player_guardian.Select (t => t.Value).Where (p => p.dictionary_id != 0).OrderBy (x => x.dictionary_id).ToArray();

			foreach (var home in DATAPOOL.ROOT.Guardianhome.Values)
			{
				bookDictionary.Add(home.ID, playerGuardians.Where (p => p.home_area == home.ID).ToArray ());
			}
		}


		/// <summary>
		/// Throws KeyNotFoundException for an area not among the home IDs of the last Split, or
		/// before any Split.
		/// </summary>
		public static PlayerGuardianInfo[] getAreaGuardian(int area)
		{
			// ガーディアン情報作成
			return bookDictionary [area].Select(p => new PlayerGuardianInfo(p)).ToArray();
		}

		#endregion
	}
}
