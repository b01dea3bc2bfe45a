/*
 * Distinct integer keys 1 through 9 for background-music cases, the five battle ones first; as
 * const fields, their values are compiled into every caller that reads them.
 */
namespace CONSTPARAM {
    public class DEF_BGM_KEY {
        public const int BATTLE_NORMAL_ZAKO = 1;
        public const int BATTLE_NORMAL_BOSS = 2;
        public const int BATTLE_BOSS_ZAKO = 3;
        public const int BATTLE_BOSS_BOSS = 4;
        public const int BATTLE_LAST_BOSS = 5;

        public const int SYSTEM_BGM = 6;
        public const int BATTLE_RESULT = 7;

        public const int TITLE = 8;
        public const int ADVENTURE = 9;
    }
}
