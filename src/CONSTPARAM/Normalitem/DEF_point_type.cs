/*
 * Point-type codes 1 to 4; zero matches none of them.
 */
namespace CONSTPARAM.Normalitem {
	public class DEF_point_type {
		public const int FRIENDPOINT = 1;	// フレンド

		public const int MONEY_FREE	 = 2;	// ようせき

		public const int SKILLPOINT	 = 3;

		public const int PLAYEREXP	 = 4;
	}
}
