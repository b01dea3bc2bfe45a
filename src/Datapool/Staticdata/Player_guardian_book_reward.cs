/*
 * Reward entry with gettype, type, item_id and num integers, and no ID of its own.
 */
using System;

namespace Datapool.Staticdata
{
	public class Player_guardian_book_reward
	{
		public Int32 gettype { get; set; }
		public Int32 item_id { get; set; }
		public Int32 num { get; set; }
		public Int32 type { get; set; }
	}
}
