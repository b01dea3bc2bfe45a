/*
 * Defines numeric codes for the battle timeline. CDXsidecode numbers player 0, enemy 1 and unknown
 * -1. CDXstorytype runs a sequential block from 0 plus fixed blocks at 100, 200, 1000 and 2000.
 * CVLtypes counts from 1, with a separate block from 100. The two tag enums share many names but
 * not numbers, so casting one to the other changes meaning: PLAYER_STATE is 3 in CDXstorytype but
 * 2 in CVLtypes.
 */
namespace jalraren.battle.v20150427 {
	public enum CDXsidecode {
		PLAYER = 0,
		ENEMY = 1,
		UNKNOWN = -1,
	}
	/// <summary>
	/// 論理演算を命ずるメッセージのタグです。
	/// </summary>
	public enum CDXstorytype {
		NONE = 0,
		NEXTWAVE,
		ENEMY_SPAWN,
		PLAYER_STATE,
		ENEMY_STATE,
		DAMAGE,
		ABILITY_USE,
		ABILITY_HIT,
		ABILITY_DIFFERED,
		ABILITY_PASSIVE,
		TURNCHANGE,
		DEATH,
		DEATH_BOSS,
		REVIVE,
		HEAL,				// 時限発動型アビリティによるHP回復
		HP_UP,
		HP_DOWN,
		SP_UP,
		SP_DOWN,
		MP_UP,
		MP_DOWN,
		ITEM_DROP,
		ITEM_DROP_END,
		ITEM_CATCH,
		PLAYER_FOCUS,
		PLAYER_UNFOCUS,
		STATUS_ICON_ADD,
		STATUS_ICON_DEL,
		STATUS_ICON_DUPLICATE,
		STATUS_ICON_LIVE,
		PROMPT,
		SKIP_PARALIZE,
		SKIP_DEAD,
		SKIP_FREEZE,
		SKIP_SLEEP,
		ABILITY_LIST,
		MAYBE_ENEMY,
		WAVE_CLEARED,
		WAVE_LOSE,
		MAYBE_BONUS,
		ANGRY,
		ENEMY_WAITING,
		TRANQUILIZE,
		CONTINUE,
		STAGE_CLEARED,
		HALF_END,
		RUN_AWAY,
		AB_LAST_STAND,							// ギガフォース
		TURN_START,
		TURN_END,
		HALF_RESUME,
		SCREEN_RESUME,
		MP_DAMAGE,
		WAVE_HEAL,
		/// <summary>
		/// Last implicit member, with value 54; members added here keep below RESISTED at 100, and
		/// inserting any earlier shifts every later value.
		/// </summary>
		VOICE_FINALATK,
		/// <summary>
		/// 状態異常無効化
		/// </summary>
		RESISTED = 100,
		_ERROR = 200,
		_WARNING,
		_TUTORIAL1 = 1000,
		_TUTORIAL2,
		_TUTORIAL3,
		BOOKMARK_ANGRYCHECKED = 2000,
		BOOKMARK_DEATHDROPCHECKED,
		BOOKMARK_FINALATK,
	}
	public enum CVLtypes {
		NEXTWAVE = 1,       // 次のウェーブへ
		PLAYER_STATE,       // 主体側状態
		ENEMY_SPAWN,        // 敵出現
		FIRE,               // ダメージ結果
		HP_UP,              // 主体側回復
		MP_DOWN,            // [restriction] 主体側MP低下
		MP_UP,              // 主体側MP回復
		SP_DOWN,            // 主体側SP低下
		SP_UP,              // [restriction] 主体側SP回復
		DEATH,              // 死亡
		DEATH_BOSS,         // 対象死亡
		ATTACH_PSV,         // パッシブ付与
		EXPIRE_PSV,         // パッシブ発動終了
		RUN_AWAY,           // 逃走
		CRITICAL,           // クリティカル発動
		RESIST,             // アビリティ効果無効
		PASS_ME,            // 自身へのアビリティ効果無効無視
		ANGRY,              // 怒り遷移到達
		WAVE_LOSE,          // 全滅
		HALF,               // ターン交代
		EFFECT_PV,          // 毎ターン効果アビリティ効果適用
		HIT,                // アビリティ表示
		REVIVE,             // 復活
		DAMAGE,             // ダメージ
		__USE,              // アビリティ表示(ぶれ弾付き)
		__FIRE,             // [restriction] 時限アビリティ効果適用
		/// <summary>
		/// Implicit value 27; TURNCHANGE then jumps to 110, so WAVE_CLEARED is 111 and
		/// STAGE_CLEARED is 112.
		/// </summary>
		__MAYBECATCH,       // アイテムドロップ
		CONTINUE = 100,     // コンティニュー
		TURNCHANGE = 110,   // ターン遷移
		WAVE_CLEARED,       // ウェーブクリア
		STAGE_CLEARED,      // クエストクリア最終ウェーブ
	}
}
