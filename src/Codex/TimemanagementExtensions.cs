/*
 * Formats the end time of the record's current period, using a Japanese or non-Japanese date
 * order. It also detects the fixed end value that marks a period without limit.
 */
using UnityEngine;
using Datapool.Staticdata;

namespace Codex {
	public static class TimemanagementExtensions  {

		public static string GetEndTimeString(this Timemanagement self,bool isShort=false)
		{
			var index = self.CheckEvent();
			// An index of -1 from CheckEvent leads to a logged message and a dash placeholder
			// shaped like the chosen date format.
			if (index != -1)
			{
				var unixTime = self.tm_end[index];
				if(ApplicationManager.IsJpApp)
				{
					return TimeUtils.Unix2DateTime(unixTime).ToString(isShort?"M/d HH:mm":"yyyy/M/d HH:mm");
				} else 	{
					return TimeUtils.Unix2DateTime(unixTime).ToString(isShort?"M/d HH:mm":"M/d/yyyy HH:mm");
				}
			}
			CodexUtil.ELog(string.Format("開催期間外"));
			if (ApplicationManager.IsJpApp) {
				return string.Format (isShort ? "--/--" : "----/--/--", 0, 0, 0, 0);
			} else {
				return string.Format (isShort ? "--/--" : "--/--/----", 0, 0, 0, 0);
			}
		}
		public static bool CheckUnlimitedTime(this Timemanagement self)
		{
			var index = self.CheckEvent();
			if(index != -1)
			{
				var unixTime = self.tm_end[index];
				// Only this exact end value is treated as unlimited; any other value, or no
				// current period, gives false.
				if(unixTime == 1893509999)
				{
					//無期限
					return true;
				}
			}
			return false;
		}

	}
}
