/*
 * Room-rule condition codes 1 to 3; zero matches none.
 */
namespace CONSTPARAM.Roomrule {
	public class DEF_room_condition_type {
		public const int CONDITION_GOAL			 = 1;	// 制限ターンを超える前に討伐

		public const int CONDITION_RANGE		 = 2;

		public const int CONDITION_FOR			 = 3;
	}
}
