/*
 * Fills one row of the gacha history list from a GachaBacklogData entry: the draw date, a rarity
 * label, the reward name and the title of the gacha it came from. SetHistoryData first resolves
 * the four Text fields, then lets GetRewardData set rarity and name by reward type. Last, it
 * formats the timestamp and looks up the title by ID in DATAPOOL's Gacha_title table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using Unity.Linq;
using Codex.Gacha;
using Datapool.Staticdata;
using SRPG;

namespace Codex
{
	public class GachaHistoryCell : MonoBehaviour {
		
		// "★"
		const string rarityMark = "★";
		[SerializeField] private Text day;
		[SerializeField] private Text rare;
		[SerializeField] private Text name;
		[SerializeField] private Text type;
		
		public void SetHistoryData(GachaBacklogData data)
		{
			// Has to run before any text is assigned, so that fields left unset in the inspector
			// are found first.
			InitInstance();
			GetRewardData (data);
			var gachaTitleData = new List<KeyValuePair<String,Gacha_title>>(DATAPOOL.ROOT.Gacha_title);

			var TmpTIme = TimeUtils.Unix2DateTime (data.tm);
			var CurrentTime = TmpTIme;

			// Non-JP builds use the current culture's short date and long time patterns; JP builds
			// always use the fixed Japanese year/month/day format.
			day.text = (!ApplicationManager.IsJpApp) ? string.Format ("{0} {1}", CurrentTime.ToString ("d"), CurrentTime.ToString ("T")) : CurrentTime.ToString("yyyy年MM月dd日 HH:mm:ss");

			 
			
			CodexUtil.DLog(Application.systemLanguage.ToString());
			
			// When no title's ID equals data.gt, Find returns a default pair whose Value is null.
			var type_data = gachaTitleData.Find(e=>e.Value.ID == data.gt);
			
			type.text = type_data.Value.title;
		}
		void GetRewardData(GachaBacklogData data)
		{
			// Only these four reward types write anything. Ticket and orb rows set just the name,
			// so rare keeps whatever text it already had.
			switch (data.rewardType) 
			{
				case CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_REAL:
					
					var guardian = (data.rewardData as Player_guardian);
					// Star placement depends on the build: rarity 5 shows "5★" outside the JP app
					// and "★5" inside it.
					rare.text = (!ApplicationManager.IsJpApp) ? guardian.rarity + "★" : "★" + guardian.rarity;
					SetCellText(guardian);
				break;
				case CONSTPARAM.ENUM_reward_type.REWARD_TICKET:
					SetCellText(data.rewardData);
				break;
				case CONSTPARAM.ENUM_reward_type.REWARD_MAGICSTONE:
					var magicStone = (data.rewardData as Magicstone);
					rare.text = "★"+ magicStone.rarity;
					SetCellText(data.rewardData);
				break;
				case CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_ORB:
					SetCellText(data.rewardData);
				break;
			}
		}
		void SetCellText(IReward data)
		{
			name.text = data.Name ();
		}
		/// <summary>
		/// Adds the machine's current UTC offset, taken at DateTime.Now rather than at utcDate, to
		/// the given date.
		/// </summary>
		DateTime UTC2LocaleTime(DateTime utcDate)
		{
			TimeZone tz = TimeZone.CurrentTimeZone;
			TimeSpan ts = tz.GetUtcOffset(System.DateTime.Now);
			var Localedate = utcDate+ts;
			return Localedate;
		}
		
		/// <summary>
		/// Each field keeps its serialized reference when set; otherwise it is looked up by child
		/// name.
		/// </summary>
		void InitInstance()
		{
			day = (day != null) ? day : transform.FindChild ("HistoryDate").GetComponent<Text> ();
			rare = (rare != null) ? rare : transform.FindChild ("RareText").GetComponent<Text>();
			name = (name != null) ? name : transform.FindChild ("GuardianName").GetComponent<Text>();
			type = (type != null) ? type : transform.FindChild ("GachaType").GetComponent<Text> ();
		}
	}	
}
