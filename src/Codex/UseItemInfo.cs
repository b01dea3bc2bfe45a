/*
 * Serializable holder of g_unique_id, item_num and item_id values.
 */
using System;

namespace Codex
{
	[Serializable]
	public class UseItemInfo
	{
		public string g_unique_id = null;
		public int item_num = 0;
		public int item_id = 0;
	}
}
