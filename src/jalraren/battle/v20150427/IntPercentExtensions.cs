namespace jalraren.battle.v20150427
{
	public static class IntPercentExtensions
	{
		/// <summary>The value as a fraction of basis: 100.percent(200) is 0.5.</summary>
		public static double percent(this int self, int basis)
		{
			return (double)self / basis;
		}
	}
}
