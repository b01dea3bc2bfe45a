/*
 * Static accessors over the pooled user data: formation slots, capacity limits, currency totals
 * and item names. The stored formation keeps a header entry followed by three ids per deck, with a
 * fourth id per deck stored apart. GetFormation merges them into four slots per deck, and getDeck,
 * formation and formations read that merged layout. Capacity limits combine rank table values with
 * player-skill counts or purchased extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Datapool.Generative;
using Datapool.Staticdata;
using CONSTPARAM;
using Codex.shop;

namespace Codex
{
    public class UserData
    {
        public static userdata_t data
        {
            get { return DATAPOOL.ROOT.userdata; }
        }

        public static int deckIndex
        {
            // Entry 0 holds the deck number, 0-based. An empty entry counts as 0, and the result
            // is 1-based, so empty gives 1.
            get { return int.Parse(string.IsNullOrEmpty(GetFormation()[0]) ? "0" : GetFormation()[0]) + 1; }
        }


		// デッキ番号(1スタート)からデッキ情報を取得します。
		public static PlayerGuardianInfo[] getDeck(int index) {
			int i = index - 1;  // indexは(プレイヤーに見せている)1スタートで来るので0スタートの内部データフォーマットに合わせます。
			// Each deck takes four slots after the header, so deck 2 reads slots 5 to 8. An id
			// with no owned guardian gives a default entry.
			return GetFormation().Skip (i * 4 + 1).Take (4).Select(unique=>DATAPOOL.ROOT.HaveGuardians().FirstOrDefault(g=>g.uniqueId.Equals(unique))).ToArray();
		}

		public static IEnumerable<PlayerGuardianInfo> formations()
		{
			return formation.Select(unique => DATAPOOL.ROOT.HaveGuardians().FirstOrDefault(g => g.uniqueId.Equals(unique)));
		}

		public static string[] formation
		{
            get { return GetFormation().Skip (1).ToArray(); }
		}

        public static string[] GetFormation()
        {
            // After each positive index that is a multiple of 3, the deck's fourth id is inserted.
            // Example: [h, a1, a2, a3, b1, b2, b3] becomes [h, a1, a2, a3, A4, b1, b2, b3, B4],
            // where A4 and B4 come from formation_4 for 1-based decks 1 and 2.
            return data.formation.SelectMany((item, index) => index == 0 || index % 3 != 0 ? new[] { item } : new[]{ item, GetFormation4ByIndex(index / 3)}).ToArray();
        }

        public static string[] GetFormation4()
        {
            return data.formation_4;
        }

        public static string GetFormation4ByIndex(int index)
        {
            // index is 1-based. An index beyond the stored length yields an empty id.
            var realIndex = index - 1;

            if (GetFormation4().Length < index)
            {
                return string.Empty;
            }

            return GetFormation4()[realIndex];
        }

        public static bool canDeckStart(int deckIndex)
        {
            CodexUtil.DLog("deckIndex = " + deckIndex);
            // Reads the raw three-per-deck layout with a 0-based deck index and ignores the fourth
            // slot. A deck past the end yields no slots, and All then returns true.
            return data.formation.Skip(3 * deckIndex + 1).Take(3).All(s => s.Length > 0);
        }

		public static int Coin ()
		{
			return data.coin_free + data.coin_paid;
		}

		public static int FormationMax ()
		{
			var staticMax = DATAPOOL.ROOT.Playerrank.findById (data.rank).formation_max;
			var playerSkillCount = DATAPOOL.ROOT.playerskill.FormationCount ();
			return staticMax + playerSkillCount;
		}

		public static int FriendMax ()
		{
			var staticMax = DATAPOOL.ROOT.Playerrank.findById (data.rank).friend_max;
			var playerSkillCount = DATAPOOL.ROOT.playerskill.FriendCount ();
			return staticMax + playerSkillCount;
		}

		public static int GuardianMax ()
		{
			var staticMax = DATAPOOL.ROOT.Playerrank.findById (data.rank).gd_max;
			return staticMax + data.ext_guardian;
		}

		public static int GearMax ()
		{
            // Gear capacity has a fixed base of 50 plus purchased extensions.
            return 50 + data.ext_gear;
        }

		public static int FriendPoint ()
		{
			return DATAPOOL.ROOT.userdata.friend_point;
		}

		public static int GachaTicket(Gacha_title title){
			var target = DATAPOOL.ROOT.item_ticket.Find (x => x.id == (int)title.consume_item_id);
			// A missing ticket entry counts as 0.
			int result = target != null ? target.num : 0;
			return result;
		}

		public static string CoinName ()
		{
			return DATAPOOL.ROOT.Normalitem.ToList ().Find (x => x.Value.point_type == NormalItem.PointType.GOLD).Value.name;
		}

		public static string FriendPointName ()
		{
			return DATAPOOL.ROOT.Normalitem.ToList ().Find (x => x.Value.point_type == NormalItem.PointType.FRIEND).Value.name;
		}

		public static string GachaTicketName(Gacha_title title){
			return DATAPOOL.ROOT.Ticket.findById(title.consume_item_id).name;
		}

		public static int LastPlayedStageId {
			get { return data.last_stage_id; }
		}


    }
}
