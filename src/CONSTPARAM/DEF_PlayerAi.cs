/*
 * Player AI mode codes 0 through 4; only manual uses zero, the default int value.
 */
namespace CONSTPARAM {
	public class DEF_PlayerAi {
		public const int AI_MANUAL		  = 0;

		public const int AI_ATTACK		  = 1;

		public const int AI_RECOVERY	  = 2;

		public const int AI_MP_SAVING	  = 3;

		public const int AI_BALANCE		  = 4;
	}
}
