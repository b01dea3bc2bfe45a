namespace Codex.Ranking
{
	/// <summary>
	/// Which part of the trophy or event ranking to fetch (ObservableJRpc.GetRankingTable): the
	/// info only, the top 50 or the rows near the player, of the current or the last event.
	/// ALL fetches both rankings whole.
	/// </summary>
	public enum RANKING_REQUEST_TYPE
	{
		ALL,
		INFO,
		TROPHY_NEAR,
		TROPHY_TOP50,
		EVENT_NEAR,
		EVENT_TOP50,
		LAST_TIME_EVENT_NEAR,
		LAST_TIME_EVENT_TOP50,
	}

	/// <summary>
	/// The ranking a table shows: the total (trophy) ranking, the current event or the last
	/// event (which reads ranking_type_t.lasttime).
	/// </summary>
	public enum RANKING_VIEW_TYPE
	{
		TOTAL,
		EVENT,
		LAST_TIME_EVENT,
	}

	/// <summary>The slice of a ranking a table lists: the top rows, the rows near the player, or the player's own.</summary>
	public enum RANKING_TABLE_TYPE
	{
		TOP,
		NEAR,
		SELF,
	}
}
