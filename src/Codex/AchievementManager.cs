/*
 * Reports platform achievements whose thresholds the player has reached. Each public Check method
 * reads one counter from DATAPOOL.ROOT.userdata (rank, login days, battle, multiplay, map or
 * generation counters) and passes it with its achievement category id to CheckAchievement.
 * CheckAchievement matches that value against the achievement table in DATAPOOL.ROOT.Achievement
 * and sends every entry whose required count is met to daltalor.Achievement.Report. No state is
 * kept between calls, so callers run the matching Check method after the counter it reads has been
 * updated.
 */
using System.Linq;
using Codex.Define;
using Codex.Utility;
using Datapool.Staticdata;
using UnityEngine;

namespace Codex
{
	public class AchievementManager
	{
		public static void CheckAchievementRank()
		{
			CheckAchievement((int)AchievementCategoryId.AC_RANK, DATAPOOL.ROOT.userdata.rank);
		}

		public static void CheckAchievementSerialLogin()
		{
			CheckAchievement((int)AchievementCategoryId.AC_SERIAL_LOGIN_DAYS, DATAPOOL.ROOT.userdata.counter.tot.lc);
		}

		public static void CheckAchievementTotalLogin()
		{
			CheckAchievement((int)AchievementCategoryId.AC_TOTAL_LOGIN_DAYS, DATAPOOL.ROOT.userdata.counter.tot.lt);
		}

		public static void CheckAchievementFriendPoint()
		{
			CheckAchievement((int)AchievementCategoryId.AC_FRIENDSHIP_POINT, DATAPOOL.ROOT.userdata.counter.tot.fp);
		}

		public static void CheckAchievementBattle()
		{
			CheckAchievement((int)AchievementCategoryId.AC_BATTLE_COUNT, DATAPOOL.ROOT.userdata.counter.btl.bt);
		}

		public static void CheckAchievementBattleClear()
		{
			CheckAchievement((int)AchievementCategoryId.AC_BATTLE_CLEAR_COUNT, DATAPOOL.ROOT.userdata.counter.btl.ct);
		}

		public static void CheckAchievementNoconClear()
		{
			CheckAchievement((int)AchievementCategoryId.AC_NONCON_CLEAR_COUNT, DATAPOOL.ROOT.userdata.counter.btl.nc);
		}

		public static void CheckAchievementEventBattle()
		{
			CheckAchievement((int)AchievementCategoryId.AC_EVENT_BATTLE_COUNT, DATAPOOL.ROOT.userdata.counter.btl.eb);
		}

		public static void CheckAchievementEventClear()
		{
			CheckAchievement((int)AchievementCategoryId.AC_EVENT_CLEAR_COUNT, DATAPOOL.ROOT.userdata.counter.btl.ec);
		}

		public static void CheckAchievementMultiPlay()
		{
			// The total multiplay count is guest plays plus host plays; for example, 3 as guest
			// and 4 as host checks the multiplay category against 7.
			CheckAchievement((int)AchievementCategoryId.AC_MULTIPLAY_COUNT, DATAPOOL.ROOT.userdata.counter.mlt.g + DATAPOOL.ROOT.userdata.counter.mlt.h);
		}

		public static void CheckAchievementMultiHost()
		{
			CheckAchievement((int)AchievementCategoryId.AC_MULTIPLAY_HOST_COUNT, DATAPOOL.ROOT.userdata.counter.mlt.h);
		}

		public static void CheckAchievementMultiGuest()
		{
			CheckAchievement((int)AchievementCategoryId.AC_MULTIPLAY_GUEST_COUNT, DATAPOOL.ROOT.userdata.counter.mlt.g);
		}

		public static void CheckAchievementDestination()
		{
			CheckAchievement((int)AchievementCategoryId.AC_EXPLORATION_COUNT, DATAPOOL.ROOT.userdata.counter.map.ls);
		}

		public static void CheckAchievementQuestClear()
		{
			CheckAchievement((int)AchievementCategoryId.AC_QUEST_CLEAR_COUNT, DATAPOOL.ROOT.userdata.counter.map.qc);
		}

		public static void CheckAchievementMining()
		{
			CheckAchievement((int)AchievementCategoryId.AC_MINING_COUNT, DATAPOOL.ROOT.userdata.counter.map.tr);
		}

		public static void CheckAchievementEvolve()
		{
			CheckAchievement((int)AchievementCategoryId.AC_GENERATE_LEVEL_UP_COUNT, DATAPOOL.ROOT.userdata.counter.gd.ug);
		}

		public static void CheckAchievementTransmigrate()
		{
			CheckAchievement((int)AchievementCategoryId.AC_TRANDMIGRATE_COUNT, DATAPOOL.ROOT.userdata.counter.gd.rn);
		}

		public static void CheckAchievementCreate()
		{
			CheckAchievement((int)AchievementCategoryId.AC_GENERATE_EGG_COUNT, DATAPOOL.ROOT.userdata.counter.gd.rz);
		}

		public static void CheckAchievementLuckyMan()
		{
			CheckAchievement((int)AchievementCategoryId.AC_LUCKY_PERSON_COUNT, DATAPOOL.ROOT.userdata.counter.gd.lm);
		}

		public static void CheckAchievementRegistBook()
		{
			CheckAchievement((int)AchievementCategoryId.AC_REGIST_BOOK_COUNT, DATAPOOL.ROOT.userdata.counter.gd.dt);
		}

		public static void CheckAchievementSuppression100()
		{
			CheckAchievement((int)AchievementCategoryId.AC_MIN_100_SUCCESS_COUNT, DATAPOOL.ROOT.userdata.counter.gd.d1);
		}

		/// <summary>
		/// Nothing is reported unless daltalor.Achievement.IsAllOK() returns true. Otherwise every
		/// table entry of the given category whose count is at or below the current value is
		/// reported, not just the newest one. With entries needing 10, 50 and 100 and a count of
		/// 60, the first two are reported on each call.
		/// </summary>
		private static void CheckAchievement(int category_id, int count)
		{
			if (daltalor.Achievement.IsAllOK())
			{
				DATAPOOL.ROOT.Achievement.Where(x => x.Value.category_id == category_id && x.Value.count <= count).ForEach(v => AchievementReport(v.Value.android_achievement_id));
			}
		}

		// 本当の達成報告
		private static void AchievementReport(string achievement_id)
		{
			// Reports the platform achievement id taken from the table entry, with a progress
			// value of 100.
			daltalor.Achievement.Report(achievement_id, 100);
		}
	}
}
