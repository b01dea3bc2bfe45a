/*
 * Game-wide constant tables, each written as an enum whose members carry fixed integer values
 * rather than forming a closed set of states. Several enums mix independent groups in one type or
 * let two names share a value, so a value alone does not always tell which name or group it came
 * from. Reading a member as a number needs an explicit cast to int, and casting any int back gives
 * a value of the enum even when no member has that number.
 */
namespace CONSTPARAM {
	/// <summary>
	/// Starts at 1, so default(ENUM_BGM_KEY), which is 0, matches no named key; an uninitialised
	/// field of this type holds no valid BGM key.
	/// </summary>
	public enum ENUM_BGM_KEY {
		BATTLE_NORMAL_ZAKO = 1,
		BATTLE_NORMAL_BOSS = 2,
		BATTLE_BOSS_ZAKO = 3,
		BATTLE_BOSS_BOSS = 4,
		BATTLE_LAST_BOSS = 5,
		SYSTEM_BGM = 6,
		BATTLE_RESULT = 7,
		TITLE = 8,
		ADVENTURE = 9,
	}

	public enum ENUM_Banner {
		BANNER_TYPE_GACHA = 1,
		BANNER_TYPE_EVENT_QUEST = 2,
		BANNER_TYPE_EVENT_STAGE = 3,
		BANNER_TYPE_TOPIC = 4,
		BANNER_TYPE_SHOP = 5,
		BANNER_TYPE_MINIGACHA = 6,
	}

	public enum ENUM_EffectDisp {
		Type01_NullFixed = 1,
		Type02_FollowingNull = 2,
		Type03_NullFixed_Front = 3,
		Type04_Camera_Center = 4,
		Type05_PlayerIcon_Center = 5,
		Type06_PlayerIcon_WholeCenter = 6,
		Type07_BattleScene_Center = 7,
		Type08_BattleScene_FrontCenter = 8,
		Type09_PlayerIcon_Under = 9,
		Type10_PlayerIcon_WholeCenter = 10,
		Type11_NullFixed_OnUILayer = 11,
		Type12_FollowingNull_OnUILayer = 12,
		Type13_BattleScene_Center_OnUILayer = 13,
		Type14_BattleScene_NullB_OnUILayer = 14,
	}

	/// <summary>
	/// AI_MANUAL is 0, so a newly defaulted field of this type reads as AI_MANUAL.
	/// </summary>
	public enum ENUM_PlayerAi {
		AI_MANUAL = 0,
		AI_ATTACK = 1,
		AI_RECOVERY = 2,
		AI_MP_SAVING = 3,
		AI_BALANCE = 4,
	}

	public enum ENUM_Stage_event_type {
		NONE = 0,
		SURPRISE = 1,
		WEEKDAY = 2,
		CAMPAIGN = 3,
		TUTORIAL = 4,
	}

	public enum ENUM_TileType {
		TILE_STAGE = 1,
		TILE_QUEST = 2,
		TILE_STAIR = 3,
		TILE_TREASURE = 4,
		TILE_ROAD = 5,
	}

	/// <summary>
	/// Values are grouped in numeric bands declared out of order, for example REVIVE (50) after
	/// AB_LASTSTAND (101) and _LAUNCHER (10000) before TRAINEE (2000), so sorting by value differs
	/// from declaration order and range checks have to use the numbers themselves.
	/// </summary>
	public enum ENUM_ability_proc {
		AB_NONE = 0,
		AB_POISON = 1,
		AB_PARALIZE = 2,
		AB_CONFUSE = 3,
		AB_COVER = 100,
		AB_LASTSTAND = 101,
		REVIVE = 50,
		DIS_INFECT = 51,
		REFLECT = 52,
		STRIKEBACK = 54,
		RESURRECT = 55,
		DOUBLE_ATK = 56,
		DEATH_BOMB = 90,
		CHARGEMP = 70,
		REDUCE_MP = 71,
		ZERO_MP = 72,
		AWAY = 30,
		BUFF_CANCEL = 80,
		IMPEDE = 81,
		DEATH = 82,
		TRANQUILIZE = 83,
		CHARGE_SP = 110,
		CHARGE_HP_P = 111,
		PREVENT_SP = 400,
		PREVENT_MP = 401,
		PREVENT_HP = 402,
		DISTURB_PHYATK = 403,
		DISTURB_MAGATK = 404,
		DRAIN_MP = 200,
		CONSUME_HP = 201,
		DAMAGE_P = 202,
		DAMAGE_LAST_P = 203,
		SPOIL_PHYATK = 210,
		SPOIL_MAGATK = 211,
		/// <summary>
		/// FREEZED and REVERSE_DARK are both 501, so they compare equal, a switch can hold only one
		/// case label for 501, and ToString on either may print either name.
		/// </summary>
		FREEZED = 501,
		REVERSE_DARK = 501,
		ASLEEP = 502,
		BLINDNESS = 503,
		TIMER_PARALIZE = 1002,
		TIMER_CONFUSE = 1003,
		_LAUNCHER = 10000,
		TRAINEE = 2000,
		PS_WAVEHEAL = 3001,
		PS_AWAKEN_UP = 3002,
		PS_AWAKEN_DOUBLE = 3003,
		PS_BONUS_ENCOUNTER = 3004,
		PS_SHOOTING_STAR = 3005,
		PS_SURVIVE_WV = 3006,
		PS_SURVIVE_TURN = 3007,
		PS_EXPBONUS_UP150 = 3010,
		PS_EXPBONUS_UP200 = 3011,
	}

	/// <summary>
	/// Self and partner targets occupy 0-8 and enemy targets 11-18, with PTNR_ALL_OTHER at 19 after
	/// the enemy band rather than beside the other partner values; 9 and 10 have no member.
	/// </summary>
	public enum ENUM_ability_target {
		SELF = 0,
		PTNR_ONE = 1,
		PTNR_ALL_EQ = 2,
		PTNR_ALL_T = 3,
		PTNR_RANDOM_1 = 4,
		PTNR_RANDOM_2 = 5,
		PTNR_RANDOM_3 = 6,
		PTNR_RANDOM_4 = 7,
		PTNR_RANDOM_5 = 8,
		ENEMY_ONE = 11,
		ENEMY_ALL_EQ = 12,
		ENEMY_ALL_1 = 13,
		ENEMY_RANDOM_1 = 14,
		ENEMY_RANDOM_2 = 15,
		ENEMY_RANDOM_3 = 16,
		ENEMY_RANDOM_4 = 17,
		ENEMY_RANDOM_5 = 18,
		PTNR_ALL_OTHER = 19,
	}

	/// <summary>
	/// DAMAGE and DAMEGE are both 0, so either spelling matches the same value; 6 and 9 have no
	/// member.
	/// </summary>
	public enum ENUM_ability_type {
		DAMAGE = 0,
		DAMEGE = 0,
		HEAL = 1,
		BUFF = 2,
		REINFORCE = 3,
		DEBUFF = 4,
		INFECT = 5,
		RANDOMIZE = 7,
		DRAIN = 8,
		EX_DAMAGE = 10,
		EX_MOVE = 11,
		EX_REINFORCE = 12,
	}

	public enum ENUM_angrymode {
		NONE = 0,
		UNDER_HP50 = 1,
		UNDER_HP25 = 2,
		BY_CRITICAL = 3,
		FRIEND_DEFEATED = 4,
		BY_ABILITY = 5,
		BY_FRIENDABILITY = 6,
		PROTECTED = 7,
		UNDER_HP75 = 8,
		BY_PHYATK = 9,
		BY_MAGATK = 10,
		USE_BUFF = 11,
		USE_DEBUFF = 12,
		USE_SPECIAL = 13,
	}

	public enum ENUM_anorm_regist_id {
		REGIST_POISON = 0,
		REGIST_PARAIZE = 1,
		REGIST_CONFUSE = 2,
	}

	public enum ENUM_balance_turn {
		RECOVERY_MP = 2,
	}

	/// <summary>
	/// Two pairs share values: HP_RECOVERY_DNMNTR and HP_LIVE_RECOVERY_PERCENT are both 0, and
	/// HP_RECOVERY_PLUS and HP_DEATH_RECOVERY_PLUS are both 1, so turning 0 or 1 back into a name
	/// cannot tell the pair apart.
	/// </summary>
	public enum ENUM_balance_wave {
		HP_RECOVERY_DNMNTR = 0,
		HP_COVERY_DNMNTR = 3,
		HP_RECOVERY_PLUS = 1,
		MP_INITIAL = 5,
		HP_LIVE_RECOVERY_PERCENT = 0,
		HP_DEATH_RECOVERY_PLUS = 1,
		ANGRY_SP_UP_TUTORIAL_RATE = 80,
		ANGRY_SP_UP_NORMAL_PLUS = 5,
	}

	public enum ENUM_battlerewardtype {
		NORMAL = 1,
		FIRST = 2,
		HOSTONLY = 3,
		NOT_CONTINUE = 4,
		SPEED_1ST = 5,
		SPEED_OTHER = 6,
		LUCK = 7,
		LUCK_B = 8,
	}

	/// <summary>
	/// __LAST (29) is one more than PREVENT_SP (28), the top of the contiguous run starting at NONE
	/// (0), so it equals the count of ids 0 through 28; LUCK sits apart at 100.
	/// </summary>
	public enum ENUM_buff_param_id {
		NONE = 0,
		MAXMP = 1,
		MAXHP = 2,
		PHYATK = 3,
		PHYDEF = 4,
		MAGATK = 5,
		MAGDEF = 6,
		CRITATK = 7,
		CRITDEF = 8,
		GUARDATK = 9,
		GUARDDEF = 10,
		ELEM_NONE = 11,
		FIRE = 12,
		WATER = 13,
		WOOD = 14,
		MACHINE = 15,
		LIGHT = 16,
		DARK = 17,
		POISON = 18,
		CONFUSE = 19,
		PARALIZE = 20,
		DISTURB = 21,
		/// <summary>
		/// Shares 21 with DISTURB, so the two names are equal and only one can appear as a case
		/// label.
		/// </summary>
		DISTURB_PHYATK = 21,
		PREVENT_HP = 22,
		FREEZE = 23,
		ASLEEP = 24,
		BLINDNESS = 25,
		DISTURB_MAGATK = 26,
		PREVENT_MP = 27,
		PREVENT_SP = 28,
		__LAST = 29,
		LUCK = 100,
	}

	public enum ENUM_category_id {
		RANK = 1,
		SERIAL_LOGIN = 2,
		TOTAL_LOGIN = 3,
		FRIEND_POINT = 4,
		BATTLE = 5,
		BATTLE_CLEAR = 6,
		NOCON_CLEAR = 7,
		EVENT_BATTLE = 8,
		EVENT_CLEAR = 9,
		MULTI_PLAY = 10,
		MULTI_HOST = 11,
		MULTI_GUEST = 12,
		DESTINATION = 13,
		QUEST_CLEAR = 14,
		MINING = 15,
		EVOLVE = 16,
		TRANSMIGRATE = 17,
		CREATE = 18,
		LUCKY_MAN = 19,
		REGIST_BOOK = 20,
		SUPPRESSION_100 = 21,
	}

	public enum ENUM_daily_cycle {
		LOGINBONUS_HOUR = 0,
	}

	public enum ENUM_defeatdrop {
		DROP_GUADIAN = 100,
		DROP_MISC = 1,
	}

	public enum ENUM_dropitemtype {
		MONEY = 1,
		TREASUREBOX = 2,
		FRIENDGUARDIAN = 3,
	}

	public enum ENUM_droplooks {
		AS_GUARDIAN_NORMAL = 1003,
		AS_GUARDIAN_RAIRE = 1006,
		AS_ORB_S = 1009,
		AS_ORB_L = 1010,
	}

	public enum ENUM_dropmethod {
		MONEY = 1,
		GUARDIAN = 2,
		ACCESSORY = 3,
		STONE = 4,
		ORB = 5,
		HP = 6,
		MP = 7,
	}

	public enum ENUM_elements {
		NONE = 0,
		FIRE = 1,
		WATER = 2,
		WOOD = 3,
		MACHINE = 4,
		LIGHT = 5,
		DARK = 6,
	}

	/// <summary>
	/// Mixes notice kinds 1-6 with unrelated numeric limits in one type; MAX_ORDER and MAX_RECEIVE
	/// are both 50, so they compare equal.
	/// </summary>
	public enum ENUM_friend {
		NOTICE_REQUEST = 1,
		NOTICE_APPROVAL = 2,
		NOTICE_CANCEL = 3,
		NOTICE_COOLTIME = 4,
		NOTICE_REQUEST_CANCEL = 5,
		NOTICE_APPROVAL_CANCEL = 6,
		COOLTIME = 10800,
		MAX_ORDER = 50,
		MAX_RECEIVE = 50,
		EXPIRATION_APPLICATION = 864000,
		EXPIRATION_NEWMARK = 259200,
		CACHE_INTERVAL = 300,
	}

	/// <summary>
	/// Holds a type group (1-3) and three subgroups that each restart at 1, so FUNC_TYPE_RECOVERY,
	/// FUNC_RECOVERY_STAMINA, FUNC_EXTENSION_GD and FUNC_OPEN_REINCARNATION all equal 1; a value
	/// means something only together with the group it was read for.
	/// </summary>
	public enum ENUM_function {
		FUNC_TYPE_RECOVERY = 1,
		FUNC_TYPE_EXTENSION = 2,
		FUNC_TYPE_OPEN = 3,
		FUNC_RECOVERY_STAMINA = 1,
		FUNC_RECOVERY_PERSONAL = 2,
		FUNC_EXTENSION_GD = 1,
		FUNC_EXTENSION_STAMINA = 2,
		FUNC_EXTENSION_GEAR = 3,
		FUNC_OPEN_REINCARNATION = 1,
		FUNC_OPEN_REALIZATION = 2,
		FUNC_OPEN_UPGRADE = 3,
		FUNC_OPEN_GEAR = 4,
		FUNC_OPEN_MULTI = 5,
	}

	public enum ENUM_gear_parts {
		PARTS_HEAD = 1,
		PARTS_NECK = 2,
		PARTS_BODY = 3,
		PARTS_ARM = 4,
		PARTS_LEG = 5,
		PARTS_OTHER = 6,
		GEAR_BASE = 7,
		GEAR_MATERIAL = 8,
		GEAR_SALE = 9,
	}

	/// <summary>
	/// NONE is -1 and E through Splus run 0 to 6 in ascending order, so comparing two ranks
	/// numerically orders them, with NONE below every rank.
	/// </summary>
	public enum ENUM_gear_rank {
		NONE = -1,
		E = 0,
		D = 1,
		C = 2,
		B = 3,
		A = 4,
		S = 5,
		Splus = 6,
	}

	/// <summary>
	/// Members named after ranks hold numbers unrelated to ENUM_gear_rank, and E, D and C are all
	/// -25; converting between the two enums needs a mapping by name, since casting rank D (1)
	/// through int gives a value with no member here.
	/// </summary>
	public enum ENUM_gear_rank_correction {
		LOCK = -30,
		EMPTY_SLOT = -20,
		E = -25,
		D = -25,
		C = -25,
		B = -17,
		A = -10,
		S = -2,
		Splus = 5,
	}

	/// <summary>
	/// Values rise strictly from E (-999) to Splus (20), so a higher rank has a larger point value
	/// in this table.
	/// </summary>
	public enum ENUM_gear_rank_point {
		E = -999,
		D = -17,
		C = -10,
		B = -2,
		A = 5,
		S = 13,
		Splus = 20,
	}

	/// <summary>
	/// SORT_NONE is -1, outside the keys 1-6, so a negative value marks no sort key.
	/// </summary>
	public enum ENUM_gear_sort_key {
		SORT_PARTS = 1,
		SORT_RARITY = 2,
		SORT_GET = 3,
		SORT_EFFECT_NUM = 4,
		SORT_EQUIP = 5,
		SORT_RANK = 6,
		SORT_NONE = -1,
	}

	public enum ENUM_guardiantype {
		COOL = 1,
	}

	public enum ENUM_have_item {
		ITEM_NUM_LIMIT = 999,
		ITEM_GUARDIAN_LIMIT = 500,
		ITEM_GEAR_LIMIT = 500,
		ITEM_FRIEND_POINT_LIMIT = 999999,
	}

	public enum ENUM_helper_friendpoint {
		SINGLE_RENT_FRIEND_ID = 1,
		SINGLE_RENT_GUEST_ID = 2,
		SINGLE_LEND_FRIEND_ID = 3,
		SINGLE_LEND_GUEST_ID = 4,
		MULTI_FRIEND_ID = 5,
		MULTI_GUEST_ID = 6,
		MAX_LEND_FRIENDPOINT = 2000,
		MAX_LEND_HISTORY = 50,
		EXPIRATION_ACTIVEUSER = 172800,
	}

	public enum ENUM_infect_resist {
		POISON = 0,
		PARAIZE = 1,
		CONFUSE = 2,
		SLEEP = 3,
		DARKNESS = 4,
		FREEZE = 5,
		DISTURB_PHYATK = 6,
		DISTURB_MAGATK = 7,
		PREVENT_SP = 8,
		PREVENT_HP = 9,
		DEATH = 10,
	}

	public enum ENUM_loginbonusType {
		DAILY = 1,
		CAMEBACK = 2,
		TOTAL = 3,
		SPECIAL = 4,
	}

	/// <summary>
	/// OPEN_TYPE_* (0-4), EVENT_MAP_ID (999) and PERIOD_TIME_* (0-2) share this type, so
	/// OPEN_TYPE_NON equals PERIOD_TIME_DAY and OPEN_TYPE_QUEST equals PERIOD_TIME_NIGHT.
	/// </summary>
	public enum ENUM_map {
		OPEN_TYPE_NON = 0,
		OPEN_TYPE_QUEST = 1,
		OPEN_TYPE_STAGE = 2,
		OPEN_TYPE_RANK = 3,
		OPEN_TYPE_OTUKAI = 4,
		EVENT_MAP_ID = 999,
		PERIOD_TIME_DAY = 0,
		PERIOD_TIME_NIGHT = 1,
		PERIOD_TIME_WHOLEDAY = 2,
	}

	public enum ENUM_multiplay_limits {
		ROOM_INVITE_MINUTES = 2,
		ROOM_TIMEOUT_MINUTES = 60,
	}

	/// <summary>
	/// MONEY_FREE_ID through PLAYEREXP_ID are ids 1001-1004, while the MAX_* members are upper
	/// limits kept in the same type.
	/// </summary>
	public enum ENUM_normalitem {
		MONEY_FREE_ID = 1001,
		FRIENDPOINT_ID = 1002,
		SKILLPOINT_ID = 1003,
		PLAYEREXP_ID = 1004,
		MAX_FRIENDPOINT = 999999,
		MAX_SKILLPOINT = 999,
	}

	/// <summary>
	/// Three groups restart their numbering, clear types from 1 and region and target types from 0,
	/// so CLEAR_TYPE_STAGE, REGION_TYPE_MAP and TARGET_TYPE_ELEMENT are all 1.
	/// </summary>
	public enum ENUM_otukai {
		CLEAR_TYPE_STAGE = 1,
		CLEAR_TYPE_ADV = 2,
		CLEAR_TYPE_ITEM = 3,
		CLEAR_TYPE_ENEMY = 4,
		CLEAR_TYPE_GD_CAPTURE = 5,
		CLEAR_TYPE_STAGE_ADV = 6,
		CLEAR_TYPE_DIC_HOME = 7,
		REGION_TYPE_NON = 0,
		REGION_TYPE_MAP = 1,
		REGION_TYPE_AREA = 2,
		REGION_TYPE_STAGE = 3,
		TARGET_TYPE_NON = 0,
		TARGET_TYPE_ELEMENT = 1,
		TARGET_TYPE_RACE = 2,
		TARGET_TYPE_Q_GD_ID = 3,
		TARGET_TYPE_ITEM = 4,
		TARGET_TYPE_HOME = 5,
	}

	public enum ENUM_playerskill {
		STAMINA_SHORT = 1,
		FRIEND_EXT = 2,
		FRIENDPOINT_PER = 3,
		MAGICSTONE = 4,
		GD_REINCARNATION = 5,
		TREASURE_OPEN = 6,
		GD_REALIZATION = 7,
		GD_UPGRADE = 8,
		GD_UPGRADE_ECO = 9,
		GD_SALE = 10,
		AI_OPEN = 11,
		GEAR_OPEN = 12,
		FORMATION_EXT = 13,
		TREASURE_RARE = 14,
		GEAR_IMPLANT = 15,
	}

	public enum ENUM_presentbox_type {
		LOGINBONUS = 1,
		FIRSTMEET = 2,
		GACHAOPT = 3,
		STARTER = 4,
	}

	public enum ENUM_quest {
		QUEST_TYPE_MAIN = 1,
		QUEST_TYPE_SUB = 2,
		QUEST_TYPE_EVENT = 3,
		QUEST_TYPE_SYSTEM = 4,
	}

	public enum ENUM_registreward {
		REWARD_TYPE = 1,
		ITEM_ID = 1001,
		ITEM_NUM = 100,
	}

	public enum ENUM_reward_type {
		REWARD_NON = 0,
		REWARD_POINT = 1,
		REWARD_MAGICSTONE = 2,
		REWARD_TICKET = 3,
		REWARD_GUARDIAN_REAL = 4,
		REWARD_GUARDIAN_ORB = 5,
		REWARD_GEAR = 6,
		REWARD_QUEST = 7,
		REWARD_BATTLE = 8,
		REWARD_FUNCTION = 11,
	}

	public enum ENUM_roomstyle_for {
		NOVICE = 1,
		HIGHER = 2,
		ANYONE = 3,
	}

	public enum ENUM_roomstyle_goal {
		STORY_PG = 1,
		GUARDIAN_CCT = 2,
		GEAR_CCT = 3,
		STONE_CCT = 4,
		LEVEL_UP = 5,
		QUEST_PG = 6,
		NOT_DEFINE = 7,
	}

	public enum ENUM_roomstyle_range {
		AROUND_THE_WORLD = 1,
		IN_THE_COUNTORY = 2,
	}

	public enum ENUM_sort_key {
		SORT_ELEMENT = 1,
		SORT_LEVEL = 2,
		SORT_RARITY = 3,
		SORT_HP = 4,
		SORT_ATK = 5,
		SORT_DEF = 6,
		SORT_MATK = 7,
		SORT_MDEF = 8,
		SORT_LUCK = 9,
		SORT_RACE = 10,
		SORT_REBORN = 11,
		SORT_GET = 12,
		SORT_NONE = -1,
	}

	public enum ENUM_stone_effecttype {
		HP_UP = 1,
		ATK_UP = 2,
		DEF_UP = 3,
		M_ATK_UP = 4,
		M_DEF_UP = 5,
		LUCK_UP = 6,
		EXP_UP = 7,
	}

	/// <summary>
	/// IAMDEATH (50) is declared last but sorts between AFTER_ME (40) and BY_KNOCK (100), which is
	/// the order Enum.GetValues returns.
	/// </summary>
	public enum ENUM_trigger_type {
		NOW = 0,
		STAGE_START = 10,
		ALL_TURN = 20,
		BEFORE_ME = 30,
		AFTER_ME = 40,
		BY_KNOCK = 100,
		INFINITE = 101,
		IAMDEATH = 50,
	}

	public enum ENUM_trophy {
		KIND_MIGHTY = 1,
		KIND_STAGE = 2,
	}

	/// <summary>
	/// Scene numbers skip 27-29 and 31-34; casting such a number gives a value that Enum.IsDefined
	/// reports as not defined.
	/// </summary>
	public enum ENUM_tutorial_scene {
		SCENE1 = 1,
		SCENE2 = 2,
		SCENE3 = 3,
		SCENE4 = 4,
		SCENE5 = 5,
		SCENE6 = 6,
		SCENE7 = 7,
		SCENE8 = 8,
		SCENE9 = 9,
		SCENE10 = 10,
		SCENE11 = 11,
		SCENE12 = 12,
		SCENE13 = 13,
		SCENE14 = 14,
		SCENE15 = 15,
		SCENE16 = 16,
		SCENE17 = 17,
		SCENE18 = 18,
		SCENE19 = 19,
		SCENE20 = 20,
		SCENE21 = 21,
		SCENE22 = 22,
		SCENE23 = 23,
		SCENE24 = 24,
		SCENE25 = 25,
		SCENE26 = 26,
		SCENE30 = 30,
		SCENE35 = 35,
		SCENE36 = 36,
		SCENE37 = 37,
	}

	public enum ENUM_upperlimit {
		EXT_GUARDIAN_LIMIT = 400,
		INIT_GEAR_LIMIT = 50,
		EXT_GEAR_LIMIT = 450,
	}

	public enum ENUM_visible_limit {
		visible_all = 1,
		visible_fire = 2,
		visible_water = 3,
		visible_wood = 4,
		visible_machine = 5,
		visible_light = 6,
		visible_dark = 7,
		visible_select = 8,
		visible_none = 9,
	}

	/// <summary>
	/// WV_NONE is 0, so a defaulted wave type reads as WV_NONE.
	/// </summary>
	public enum ENUM_wavetype {
		WV_NONE = 0,
		WV_NORMAL = 1,
		WV_BONUS = 2,
		WV_BOSS = 3,
	}
}
