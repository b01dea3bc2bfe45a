/// <summary>
/// Normalitem.point_type values the client looks for (see CONSTPARAM.Normalitem.DEF_point_type):
/// FRIEND is friend points, GOLD the free coin.
/// </summary>
public static class NormalItem
{
	public static class PointType
	{
		public const int FRIEND = 1;
		public const int GOLD = 2;
	}
}
