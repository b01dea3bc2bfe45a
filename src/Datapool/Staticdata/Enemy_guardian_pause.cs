/*
 * Holds one settable int array, useab, which stays null until assigned.
 */
namespace Datapool.Staticdata
{
	public class Enemy_guardian_pause
	{
		public Enemy_guardian_pause()
		{
		}

		public int[] useab
		{
			get; set;
		}
	}
}
