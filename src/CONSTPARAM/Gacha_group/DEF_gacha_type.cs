/*
 * Gacha group type codes 1 to 4; zero matches none of them.
 */
namespace CONSTPARAM.Gacha_group {
	public class DEF_gacha_type {
		public const int NORMAL	 = 1;

		public const int TICKET  = 2;

		public const int MINI	 = 3;

		public const int LIMIT = 4;
	}
}
