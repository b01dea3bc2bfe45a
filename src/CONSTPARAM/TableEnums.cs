/*
 * Declares five integer-backed enumerations, each in its own namespace nested under CONSTPARAM,
 * whose members carry explicit values numbered from 1 with no gaps. None of them names the value
 * 0, so a field of one of these types left at its default holds an unnamed value that
 * Enum.IsDefined reports as undefined. The types share no code or state, and members with the same
 * name in different enumerations are distinct constants of distinct types.
 */
namespace CONSTPARAM
{
    namespace Roomrule
    {
        /// <summary>
        /// Three members valued 1 to 3; any other int still casts to this type without error but
        /// matches no name.
        /// </summary>
        public enum ENUM_room_condition_type
        {
            CONDITION_GOAL = 1, 
            CONDITION_RANGE = 2, 
            CONDITION_FOR = 3, 
        }
    }
}
namespace CONSTPARAM
{
    namespace Gacha_title
    {
        /// <summary>
        /// Six members valued 1 to 6. Its TICKET is 5 while the gacha type's TICKET is 2, so
        /// converting a value between these two enumerations by numeric cast does not keep the
        /// name.
        /// </summary>
        public enum ENUM_consume_type
        {
            FRIENDPOINT = 1, 
            DAILY = 2, 
            NONE = 3, 
            MONEY = 4, 
            TICKET = 5, 
            QUOTA = 6, 
        }
    }
}
namespace CONSTPARAM
{
    namespace Dialogcommon
    {
        /// <summary>
        /// The largest set here, with 75 members running 1 to 75, so its highest value equals its
        /// member count.
        /// </summary>
        public enum ENUM_ID
        {
            ITEM_NUM_OVER = 1, 
            LACK_OF_COUNT = 2, 
            LACK_OF_TIME = 3, 
            LACK_OF_ABSOLUTELY = 4, 
            RELEASE = 5, 
            LACK_OF_EVENTT_TICKET = 6, 
            QUEST_DELETE = 7, 
            BOX_FULL = 8, 
            PURCHASE_CANCEL = 9, 
            STAMINA_HEAL_CHECK = 10, 
            /// <summary>
            /// The four numbered members take consecutive values 11 to 14.
            /// </summary>
            NO_KEY1 = 11, 
            NO_KEY2 = 12, 
            NO_KEY3 = 13, 
            NO_KEY4 = 14, 
            GEAR_WARNING = 15, 
            COIN_SHORTAGE = 16, 
            MINOR_ERROR = 17, 
            MINOR_CHECK = 18, 
            GACHA_UPDATE = 19, 
            GACHA_PLAY_LIMIT = 20, 
            STAMINA_MAX = 21, 
            STAMINA_HEAL = 22, 
            FRIEND_REQ_END = 23, 
            GACHA_FRIEND_SHORTAGE = 24, 
            CONNECTION_ERROR = 25, 
            PURCHASE_NOT_COMPLETE = 26, 
            PURCHASE_NOT_ALLOWED = 27, 
            PURCHASE_RETRY = 28, 
            RESUME_BATTLE = 29, 
            BATTLE_USER_LOST = 30, 
            FRIEND_NOTIFICATION = 31, 
            HELPER_NOTIFICATION = 32, 
            PLAYERSKILL_GET = 33, 
            PRESENT_ITEM_OVER = 34, 
            PRESENT_ITEM_EXPIRED = 35, 
            RENAME_COMPLETE = 36, 
            GUARDIAN_RENAME_COMPLETE = 37, 
            PLAYERSKILL_LOCKED = 38, 
            GACHA_EXPIRE = 39, 
            AUTHORIZATION_ERROR = 40, 
            EXTERNAL_CONNECT_CONFIRMATION = 41, 
            FRIEND_RELEASE = 42, 
            FRIEND_APPROVAL = 43, 
            FRIEND_APPROVALS_FAILED = 44, 
            FRIEND_APPROVAL_FAILED = 45, 
            FRIEND_I_APPROVAL_FAILED = 46, 
            FRIEND_ID_MISSING = 47, 
            FRIEND_SEARCH_ERROR = 48, 
            FRIEND_REQUEST_EARLY_FAILED = 49, 
            FRIEND_REQUEST_FAILED = 50, 
            APP_FINISH = 51, 
            FRIEND_ALL_REQUEST_APPROVAL = 52, 
            FRIEND_ALL_REQUEST_CANCEL = 53, 
            FRIEND_ALL_REQUEST_DENIAL = 54, 
            FRIEND_REQUEST_CANCEL = 55, 
            ASSETLOAD_ERROR = 56, 
            DATALOAD_ERROR = 57, 
            ROOM_LEAVED = 58, 
            ROOM_LEAVE_GUEST = 59, 
            ROOM_LEAVE_HOST = 60, 
            PLAYERSKILL_LEARNED = 61, 
            NOT_ENOUGH_STORAGE = 62, 
            REBORN_MAX_WARNING = 63, 
            ROOM_CREATE_FAILED = 64, 
            GUARDIAN_MATERIALIZE_FAILED = 65, 
            ROOM_BATTLE_LEAVE = 66, 
            HOST_LEAVE_BREAKUP = 67, 
            PIECE_INFO = 68, 
            GEAR_BOX_FULL = 69, 
            GEAR_REBORN_SHORTAGE = 70, 
            RESERVED_DATA_INVALID = 71, 
            PURCHASE_LIMIT_ERROR = 72, 
            ITEM_BUY_LIMIT_ERROR = 73, 
            EMPTY_UPBRINGING_GUARDIAN = 74, 
            UNSET_LEADER_GUARDIAN = 75, 
        }
    }
}
namespace CONSTPARAM
{
    namespace Gacha_group
    {
        /// <summary>
        /// Four members valued 1 to 4, sharing the name TICKET with the consume type but not its
        /// value.
        /// </summary>
        public enum ENUM_gacha_type
        {
            NORMAL = 1, 
            TICKET = 2, 
            MINI = 3, 
            LIMIT = 4, 
        }
    }
}
namespace CONSTPARAM
{
    namespace Normalitem
    {
        /// <summary>
        /// FRIENDPOINT is 1 here as in the consume type, but the two are different types and
        /// compare equal only after both are cast to int.
        /// </summary>
        public enum ENUM_point_type
        {
            FRIENDPOINT = 1, 
            MONEY_FREE = 2, 
            SKILLPOINT = 3, 
            PLAYEREXP = 4, 
        }
    }
}
