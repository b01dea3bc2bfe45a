/*
 * Banner-type codes 1 through 6, one per category named in the trailing comments; being const, a
 * changed value reaches callers only when they are rebuilt.
 */
namespace CONSTPARAM {
    public class DEF_Banner {
        public const int BANNER_TYPE_GACHA = 1;	//!<バナー種別：ガチャ

        public const int BANNER_TYPE_EVENT_QUEST = 2;	//!<バナー種別：イベントクエスト

        public const int BANNER_TYPE_EVENT_STAGE = 3;	//!<バナー種別：イベントステージ

        public const int BANNER_TYPE_TOPIC = 4;	//!<バナー種別：トピック

        public const int BANNER_TYPE_SHOP = 5;	//!<バナー種別：課金誘導

        public const int BANNER_TYPE_MINIGACHA = 6;	//!<バナー種別：ミニガチャ
    }
}
