using System;

namespace Datapool.Staticdata
{
	/// <summary>
	/// Time management row that other rows refer to through tm_id. tm_begin and tm_end are Int32
	/// arrays.
	/// </summary>
	public class Timemanagement
	{
		public Int32 ID { get; set; }
		public Int32[] tm_begin { get; set; }
		public Int32[] tm_end { get; set; }
		public Int32 week_cycle { get; set; }

		/// <summary>OUTSIDE is TimeUtils.CheckEvent's answer when no period of the row is running.</summary>
		public enum ADD_TYPE { OUTSIDE = -1 }
	}
}
