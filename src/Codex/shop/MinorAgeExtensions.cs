using System;
using System.Globalization;
using Codex.Operation;

namespace Codex.shop
{
	/// <summary>
	/// The purchase age check on the birth month the player registered (people_get.birthYearMonth,
	/// sent by AgeCheckDialog as "YYYY-MM").
	/// </summary>
	public static class MinorAgeExtensions
	{
		/// <summary>Age from which the JP app's monthly purchase limits no longer apply.</summary>
		public const int ADULT_AGE = 20;

		/// <summary>
		/// True for a JP-app player under ADULT_AGE today. A birth month that is missing or cannot
		/// be read counts as a minor: an unknown age is never let through as an adult. Outside the
		/// JP app (ApplicationManager.IsJpApp, that is CodexFlags.IS_LANGUAGE_JP) no purchase age
		/// rules apply (as ShopExtensions.IsMinorAge), so it is false there.
		/// </summary>
		public static bool IsMinorAge(this string birthYearMonth)
		{
			if (!CodexFlags.IS_LANGUAGE_JP)
			{
				return false;
			}
			int age;
			if (!TryGetAge(birthYearMonth, TimeUtils.GetLocalDate(), out age))
			{
				return true;
			}
			return age < ADULT_AGE;
		}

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
