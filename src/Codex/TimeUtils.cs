using System;
using System.Globalization;
using Datapool.Staticdata;

namespace Codex
{
	/// <summary>Unix time, the device's local date, event periods and remaining times.</summary>
	public static class TimeUtils
	{
		/// <summary>CheckEvent's answer when no period of the row is running.</summary>
		public const int OUTSIDE = -1;

		public static DateTime Unix2DateTime(long unixTime)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
		}

		public static long GetUnixTime(DateTime date)
		{
			return new DateTimeOffset(date).ToUnixTimeSeconds();
		}

		static DateTime clockStart;
		static float clockSeen = float.MaxValue;

		/// <summary>
		/// The device's date: the date at start plus the engine's real time since, which runs on
		/// while the app is paused in the background.
		/// </summary>
		public static DateTime GetLocalDate()
		{
			float since = UnityEngine.Time.realtimeSinceStartup;
			// First use, or the engine started over.
			if (since < clockSeen)
			{
				clockStart = DateTime.Now.AddSeconds(-since);
			}
			clockSeen = since;
			return clockStart.AddSeconds(since);
		}

		/// <summary>Time left from the unix time 'from' until the unix time 'to' (negative once passed).</summary>
		public static TimeSpan GetRemainingTime(long from, long to)
		{
			return TimeSpan.FromSeconds(to - from);
		}

		/// <summary>Index of the period (tm_begin[i] &lt;= now &lt; tm_end[i]) running now, or -1.</summary>
		public static int CheckEvent(this Timemanagement timemanagement)
		{
			if (timemanagement == null || timemanagement.tm_begin == null || timemanagement.tm_end == null)
			{
				return OUTSIDE;
			}
			long now = GetUnixTime(GetLocalDate());
			int count = Math.Min(timemanagement.tm_begin.Length, timemanagement.tm_end.Length);
			for (int i = 0; i < count; i++)
			{
				if (timemanagement.tm_begin[i] <= now && now < timemanagement.tm_end[i])
				{
					return i;
				}
			}
			return OUTSIDE;
		}

		/// <summary>Reads a date the account ("bridge") server sends, e.g. "2016-08-01 12:00:00".</summary>
		public static DateTime GetTimeConversionDateFromBridgeTime(string time)
		{
			DateTime result;
			if (DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result))
			{
				return result;
			}
			CodexUtil.WLog("GetTimeConversionDateFromBridgeTime: cannot read " + time);
			return DateTime.MinValue;
		}
	}
}
