/*
 * Builds the screen argument from GearInheritanceData. selectIndex holds the material slot, or -1
 * when there is no material gear, followed by the base slot.
 */
namespace Codex
{
	/// <summary>
	/// 継承画面に渡す設定.
	/// </summary>
	public class InheritanceSetting
	{
		public GearInfo BaseInfo;
		public GearInfo materialInfo;
		public int[] selectIndex;

		public InheritanceSetting (GearInheritanceData data)
		{
			BaseInfo = data.info;
			if (data.info.MaterialGear != null)
			{
				materialInfo = data.info.MaterialGear.info;
			}

			selectIndex = new int[] {
				data.info.MaterialGear == null ? -1 : data.info.MaterialGear.selectIndex,
				data.selectIndex
			};
		}
	}
}
