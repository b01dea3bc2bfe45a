namespace Codex.Define
{
	/// <summary>
	/// Achievement.category_id: the progress counter an achievement row is measured by
	/// (AchievementManager reports every row of a category whose count the counter reached).
	/// </summary>
	public enum AchievementCategoryId
	{
		AC_RANK = 1,
		AC_SERIAL_LOGIN_DAYS = 2,
		AC_TOTAL_LOGIN_DAYS = 3,
		AC_FRIENDSHIP_POINT = 4,
		AC_BATTLE_COUNT = 5,
		AC_BATTLE_CLEAR_COUNT = 6,
		AC_NONCON_CLEAR_COUNT = 7,
		AC_EVENT_BATTLE_COUNT = 8,
		AC_EVENT_CLEAR_COUNT = 9,
		AC_MULTIPLAY_COUNT = 10,
		AC_MULTIPLAY_HOST_COUNT = 11,
		AC_MULTIPLAY_GUEST_COUNT = 12,
		AC_EXPLORATION_COUNT = 13,
		AC_QUEST_CLEAR_COUNT = 14,
		AC_MINING_COUNT = 15,
		AC_GENERATE_LEVEL_UP_COUNT = 16,
		AC_TRANDMIGRATE_COUNT = 17,
		AC_GENERATE_EGG_COUNT = 18,
		AC_LUCKY_PERSON_COUNT = 19,
		AC_REGIST_BOOK_COUNT = 20,
		AC_MIN_100_SUCCESS_COUNT = 21,
	}
}
