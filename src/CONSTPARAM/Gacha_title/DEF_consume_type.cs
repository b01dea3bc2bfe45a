/*
 * Gacha consumption-type codes 1 to 6; NONE is 3, not 0, so an unset zero value matches no
 * constant.
 */
namespace CONSTPARAM.Gacha_title {
	public class DEF_consume_type {
		public const int FRIENDPOINT = 1;	// フレンド

		public const int DAILY		 = 2;	// デイリー

		public const int NONE		 = 3;

		public const int MONEY		 = 4;	// マネー(ようせき)

		public const int TICKET		 = 5;	// チケット(イベントチケット、ガチャチケット)

		public const int QUOTA = 6;	// クオータ
	}
}
