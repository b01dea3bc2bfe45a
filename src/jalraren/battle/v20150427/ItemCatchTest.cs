/*
 * Plain data shapes for a battle response and its results: the item-catch response carries a box
 * count, post-action guardian states, a timeline, dropped items and a user id, while result info
 * holds per-category item lists built from per-item records.
 */
namespace jalraren.battle.v20150427
{

	public class itemCatchResponse
	{
		public int myboxnums {get;set;}
		public SingleTurnbattleLogs.currentGuardianState[] player_after {get;set;}
		public JALRARENTimeLine[] timeline {get;set;}
		public UU_dropItems[] drop_items {get;set;}
		public string user_id {get;set;}
	}
	
	public class ResultInfo
	{
		/// <summary>
		/// Every member of this class except dropped and rewardgetcode carries ObsoleteAttribute.
		/// </summary>
		[System.ObsoleteAttribute]
		public ResultItemInfo[] clear {get;set;}
		[System.ObsoleteAttribute]
		public ResultItemInfo[] no_continue {get;set;}
		[System.ObsoleteAttribute]
		public ResultItemInfo[] speed {get;set;}
		[System.ObsoleteAttribute]
		public ResultItemInfo[] first {get;set;}
		[System.ObsoleteAttribute]
		public ResultItemInfo[] lucks {get;set;}
		public ResultItemInfo[] dropped {get;set;}
		[System.ObsoleteAttribute]
		public ResultItemInfo[] speed_1st {get;set;}

		[System.ObsoleteAttribute]
		public int getgold {get;set;}
		[System.ObsoleteAttribute]
		public int dropgold {get;set;}
		[System.ObsoleteAttribute]
		public int[][] getexp {get;set;}
		[System.ObsoleteAttribute]
		public int getrenownp {get;set;}

		public int[][] rewardgetcode {get;set;}
	}
	public class ResultItemInfo
	{
		public int q {get;set;}
		public int item_t {get;set;}
		public int item_id {get;set;}
		public int item_num {get;set;}
		/// <summary>
		/// Nullable, so an item record may carry no rarity at all.
		/// </summary>
		public int? rarity {get;set;}
	}
}
