using System;
using Codex.shop;
using Xunit;

namespace Codex.Tests
{
	/// <summary>The shop's monthly purchase caps, which follow the age read from the registered birth month.</summary>
	[Collection("DATAPOOL")]
	public class ShopRulesTests
	{
		static string MonthsAgo(int years, int extraMonths)
		{
			var d = DateTime.Now.AddYears(-years).AddMonths(-extraMonths);
			return d.ToString("yyyy-MM");
		}

		[Fact]
		public void MonthlyCapFollowsTheAgeOfTheRegisteredBirthMonth()
		{
			var saved = DATAPOOL.ROOT.people_get;
			try
			{
				DATAPOOL.ROOT.people_get = new people_get_t { birthYearMonth = MonthsAgo(15, 1) };
				Assert.Equal(5000, ShopExtensions.CurrentMonthChargeUpperLimit);
				// In the birth month itself the birthday is not counted as reached yet: still 15.
				DATAPOOL.ROOT.people_get.birthYearMonth = MonthsAgo(16, 0);
				Assert.Equal(5000, ShopExtensions.CurrentMonthChargeUpperLimit);
				DATAPOOL.ROOT.people_get.birthYearMonth = MonthsAgo(19, 1);
				Assert.Equal(30000, ShopExtensions.CurrentMonthChargeUpperLimit);
				DATAPOOL.ROOT.people_get.birthYearMonth = MonthsAgo(20, 1);
				Assert.Equal(-1, ShopExtensions.CurrentMonthChargeUpperLimit);
				// No registered month: the age is unknown and no cap is shown.
				DATAPOOL.ROOT.people_get.birthYearMonth = null;
				Assert.Equal(-1, ShopExtensions.GetCurrentAge(null));
			}
			finally
			{
				DATAPOOL.ROOT.people_get = saved;
			}
		}
	}
}
