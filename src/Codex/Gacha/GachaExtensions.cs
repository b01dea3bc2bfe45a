/*
 * Wraps arrays of gacha lottery and backlog items into reward data objects, passing each item's
 * id, its type and the raw record, which the properties then read.
 */
using System.Linq;
using UnityEngine;
using Datapool.Staticdata;

namespace Codex.Gacha
{
	public static class GachaExtensions
	{
		public static GachaExtraData[] MainArray(this gacha_lottery_t self) {
			return self.main.Select(item => new GachaExtraData(item.item_id, item.item_type, item)).ToArray();
		}
		
		public static GachaExtraData[] OmakeArray(this gacha_lottery_t self) {
			return self.omake.Select(item => new GachaExtraData(item.item_id, item.item_type, item)).ToArray();
		}
		
		public static GachaBacklogData[] BacklogArray(this gacha_backlog_items_t[] self) {
			return self.Select(item => new GachaBacklogData(item.item_id, item.item_type, item)).ToArray();
		}
	}
	
	public class GachaRewardData<T> : CodexRewardData where T:gacha_extract_items_t
	{
		protected T gacha_t;
		
		/// <summary>
		/// Passes 1 as the third base argument for every item, whatever the record holds.
		/// </summary>
		public GachaRewardData(int id, int type, T t) : base(id, type, 1) {
			gacha_t = t;
		}
		
		public bool isNew {
			get {
				// Only a newer value of exactly 1 counts as new; 0 or any other value reads false.
				return gacha_t.newer == 1;
			}
		}
		
		public long level {
			get {
				// Reads the "level" entry of the opt map on each access.
				return gacha_t.opt["level"];
			}
		}
		
		public string unique_id {
			get {
				return gacha_t.unique_id;
			}
		}
	}
	
	public class GachaExtraData : GachaRewardData<gacha_extract_items_t>
	{
		public GachaExtraData(int id, int type, gacha_extract_items_t t) : base(id, type, t) {
			
		}
	}
	
	
	public class GachaBacklogData :  GachaRewardData<gacha_backlog_items_t>
	{
		public GachaBacklogData (int id, int type, gacha_backlog_items_t t) : base(id, type, t) {
			
		}
		
		public int gt
		{
			get
			{
				return gacha_t.gt;
			}
		}
		
		public int tm
		{
			get
			{
				return gacha_t.tm;
			}
		}
	}
}
