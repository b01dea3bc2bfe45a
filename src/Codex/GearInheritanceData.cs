/*
 * Pairs a GearInfo with a chosen index; GearInfo keeps one as MaterialGear.
 */
using Datapool;
using DataJson;


using CONSTPARAM;


namespace Codex
{
	public class GearInheritanceData
	{
		public GearInfo info;
		public int selectIndex;
		public GearInheritanceData(GearInfo _g, int _i)
		{
			info = _g;
			selectIndex = _i;
		}
		
	}
}
