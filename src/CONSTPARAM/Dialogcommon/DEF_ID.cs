/*
 * Dialog identifiers numbered 1 through 75 with no gaps or repeats, each a const int that selects
 * which common dialog is meant. Because these are plain ints rather than an enum, any int compiles
 * where an ID is expected, and a value outside 1 to 75 matches no constant. The values are
 * compiled into callers, so renumbering an entry changes behaviour only after every referencing
 * assembly is rebuilt. Trailing comments describe some entries; many have none.
 */
namespace CONSTPARAM.Dialogcommon {
	public class DEF_ID {
		public const int ITEM_NUM_OVER				= 1;	// 上限数オーバー

		public const int LACK_OF_COUNT				= 2;	// 特定アイテム不足｜NORMALITEM_ID

		public const int LACK_OF_TIME				= 3;	// 時間不足

		public const int LACK_OF_ABSOLUTELY			= 4;	// 絶対的な不足｜（スタミナ不足など）

		/// <summary>
		/// RELEASE (5) and FRIEND_RELEASE (42) are separate IDs, so a check against one value never
		/// matches the other.
		/// </summary>
		public const int RELEASE					= 5;	// （フレンド）解除

		public const int LACK_OF_EVENTT_TICKET		= 6;	// イベントチケット数不足

		public const int QUEST_DELETE				= 7;	// クエストを削除するか

		public const int BOX_FULL					= 8;	// ギアボックス満杯

		public const int PURCHASE_CANCEL			= 9;	// 購入キャンセル

		public const int STAMINA_HEAL_CHECK			= 10;	// スタミナ回復を行うかの問い合わせ

		/// <summary>
		/// NO_KEY1 to NO_KEY4 take the consecutive values 11 to 14, one per missing or wrong
		/// credential described in their comments.
		/// </summary>
		public const int NO_KEY1					= 11;	// アプリコードに誤りがあります

		public const int NO_KEY2					= 12;	// ログインIDに誤りがあります

		public const int NO_KEY3					= 13;	// PASSに誤りがあります

		public const int NO_KEY4					= 14;	// メールアドレスがありません

		public const int GEAR_WARNING				= 15;

		public const int COIN_SHORTAGE				= 16;

		public const int MINOR_ERROR				= 17;	// リトライ可能なエラー

		public const int MINOR_CHECK				= 18;	// ミニチェック

		public const int GACHA_UPDATE				= 19;	// ガシャデータ更新

		public const int GACHA_PLAY_LIMIT			= 20;	// ガシャ実行回数上限

		public const int STAMINA_MAX				= 21;	// スタミナ回復上限

		public const int STAMINA_HEAL				= 22;	// スタミナ回復可能

		public const int FRIEND_REQ_END				= 23;	// フレンド申請終了

		public const int GACHA_FRIEND_SHORTAGE		= 24;	// ガチャフレンド数不足

		public const int CONNECTION_ERROR			= 25;	// 通信エラー

		public const int PURCHASE_NOT_COMPLETE		= 26;	// 購入が完了しませんでた

		public const int PURCHASE_NOT_ALLOWED		= 27;	// 購入が許可されていません

		public const int PURCHASE_RETRY				= 28;	// 再ダウンロード

		public const int RESUME_BATTLE				= 29;	// バトル再開ページへの誘導

		public const int BATTLE_USER_LOST			= 30;	// 他プレイヤーがバトルから退出

		public const int FRIEND_NOTIFICATION		= 31;	// フレンド通知

		public const int HELPER_NOTIFICATION		= 32;	// ヘルパー通知

		public const int PLAYERSKILL_GET			= 33;

		public const int PRESENT_ITEM_OVER			= 34;

		public const int PRESENT_ITEM_EXPIRED		= 35;

		public const int RENAME_COMPLETE			= 36;

		public const int GUARDIAN_RENAME_COMPLETE	= 37;

		public const int PLAYERSKILL_LOCKED			= 38;

		public const int GACHA_EXPIRE				= 39;

		public const int AUTHORIZATION_ERROR		= 40;

		public const int EXTERNAL_CONNECT_CONFIRMATION = 41;

		public const int FRIEND_RELEASE				= 42;

		public const int FRIEND_APPROVAL			= 43;

		/// <summary>
		/// FRIEND_APPROVALS_FAILED (44) and FRIEND_APPROVAL_FAILED (45) differ by one letter; both
		/// are ints, so swapping them still compiles but selects a different dialog.
		/// </summary>
		public const int FRIEND_APPROVALS_FAILED	= 44;

		public const int FRIEND_APPROVAL_FAILED		= 45;

		public const int FRIEND_I_APPROVAL_FAILED	= 46;

		public const int FRIEND_ID_MISSING			= 47;

		public const int FRIEND_SEARCH_ERROR		= 48;

		public const int FRIEND_REQUEST_EARLY_FAILED = 49;

		public const int FRIEND_REQUEST_FAILED		= 50;

		public const int APP_FINISH					= 51;

		public const int FRIEND_ALL_REQUEST_APPROVAL = 52;

		public const int FRIEND_ALL_REQUEST_CANCEL	= 53;

		public const int FRIEND_ALL_REQUEST_DENIAL	= 54;

		public const int FRIEND_REQUEST_CANCEL		= 55;

		public const int ASSETLOAD_ERROR			= 56;

		public const int DATALOAD_ERROR				= 57;

		public const int ROOM_LEAVED				= 58;

		public const int ROOM_LEAVE_GUEST			= 59;

		public const int ROOM_LEAVE_HOST			= 60;

		public const int PLAYERSKILL_LEARNED		= 61;

		public const int NOT_ENOUGH_STORAGE			= 62;

		public const int REBORN_MAX_WARNING			= 63;

		public const int ROOM_CREATE_FAILED			= 64;

		public const int GUARDIAN_MATERIALIZE_FAILED = 65;

		public const int ROOM_BATTLE_LEAVE			= 66;

		public const int HOST_LEAVE_BREAKUP			= 67;

		public const int PIECE_INFO					= 68;

		/// <summary>
		/// GEAR_BOX_FULL (69) is distinct from BOX_FULL (8), even though BOX_FULL's comment also
		/// describes a full gear box.
		/// </summary>
		public const int GEAR_BOX_FULL				= 69;

		public const int GEAR_REBORN_SHORTAGE		= 70;

		public const int RESERVED_DATA_INVALID		= 71;

		public const int PURCHASE_LIMIT_ERROR		= 72;

		public const int ITEM_BUY_LIMIT_ERROR		= 73;

		public const int EMPTY_UPBRINGING_GUARDIAN	= 74;

		/// <summary>
		/// Highest value, 75; the next new ID would be 76 to keep the sequence free of gaps and
		/// repeats.
		/// </summary>
		public const int UNSET_LEADER_GUARDIAN		= 75;
	}
}
