using System;
using System.Globalization;

namespace Codex.shop
{
	/// <summary>
	/// The age the purchase limits read from the birth month the player registered
	/// (people_get.birthYearMonth, sent by AgeCheckDialog as "YYYY-MM").
	/// </summary>
	public static class MinorAgeExtensions
	{
		/// <summary>
		/// Whole years reached at now by someone born in the given month ("YYYY-MM", also
		/// "YYYY/MM" or "YYYYMM"). The day is unknown, so during the birth month the birthday
		/// counts as not reached yet: the age is never overstated. False for an unreadable month
		/// or one after now.
		/// </summary>
		public static bool TryGetAge(string birthYearMonth, DateTime now, out int age)
		{
			age = -1;
			if (string.IsNullOrEmpty(birthYearMonth))
			{
				return false;
			}
			string digits = birthYearMonth.Trim().Replace("-", string.Empty).Replace("/", string.Empty);
			int year;
			int month;
			if (digits.Length != 6
				|| !int.TryParse(digits.Substring(0, 4), NumberStyles.None, CultureInfo.InvariantCulture, out year)
				|| !int.TryParse(digits.Substring(4, 2), NumberStyles.None, CultureInfo.InvariantCulture, out month)
				|| month < 1 || month > 12)
			{
				return false;
			}
			int years = now.Year - year - (now.Month <= month ? 1 : 0);
			if (years < 0)
			{
				return false;
			}
			age = years;
			return true;
		}
	}
}
