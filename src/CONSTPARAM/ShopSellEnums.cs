namespace CONSTPARAM
{
	/// <summary>Shop_sell.is_enable: whether a coin pack is on sale.</summary>
	public enum IsPurchaseEnable
	{
		Disable = 0,
		Enable = 1,
	}

	/// <summary>
	/// Shop_sell.group_id: packs sharing a group above NotSet are hidden together once one of
	/// them reaches its buy limit; NotSet is a pack in no group.
	/// </summary>
	public enum PackGroup
	{
		NotSet = 0,
	}
}
