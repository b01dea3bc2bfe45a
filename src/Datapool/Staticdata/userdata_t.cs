namespace Datapool.Staticdata
{
	/// <summary>
	/// The player's own record (DATAPOOL.userdata). formation holds the current deck index
	/// followed by three guardian unique_ids per deck; formation_4 holds each deck's fourth id.
	/// Stamps are unix times; view_map is a comma-separated list of map ids.
	/// </summary>
	public class userdata_t
	{
		public string uid { get; set; }
		public int friend_id { get; set; }
		public string name { get; set; }
		public int name_stamp { get; set; }
		public int rank { get; set; }
		public int exp { get; set; }
		public int skill_point { get; set; }
		public int friend_point { get; set; }
		public int coin_free { get; set; }
		public int coin_paid { get; set; }
		public ap_column ap { get; set; }
		public user_counter_t counter { get; set; }
		public string[] formation { get; set; }
		public string[] formation_4 { get; set; }
		public int ext_guardian { get; set; }
		public int ext_gear { get; set; }
		public string view_map { get; set; }
		public int last_stage_id { get; set; }
		public int period_time { get; set; }
		public int tutorial_step { get; set; }
		public int registreward_stamp { get; set; }
	}
}
