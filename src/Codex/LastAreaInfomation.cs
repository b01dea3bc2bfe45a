/*
 * Plain holder pairing a map id with an area id, both starting at zero.
 */
namespace Codex
{
	public class LastAreaInfomation
	{
		public int mapid;
		public int areaid;

		public LastAreaInfomation()
		{

		}
	}
}
