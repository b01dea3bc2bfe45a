/*
 * Wraps one cleared-quest record and turns its stored ID lists into static Questlist and
 * Otukailist entries from DATAPOOL.ROOT. Each list method builds its array on the first call and
 * returns that same cached array afterwards. When the record is null, the clear lists return a new
 * empty array instead.
 */
using System.Linq;
using UniRx.Triggers;
using UnityEngine.UI;

namespace Codex.Quest
{
	public class QuestClearedInfo
	{
		quest_clear_t       quest;
		Datapool.Staticdata.Questlist[] cacheQuestList;
		Datapool.Staticdata.Otukailist[] cacheOtukaiList;
		Datapool.Staticdata.Otukailist[] cacheOtukaiListAll;
		
		//==========================================================
		public QuestClearedInfo( quest_clear_t q )
		{
			quest = q;
		}

		//==========================================================
		public Datapool.Staticdata.Questlist MainQuest
		{
			get{ return DatapoolFinderEx.findById( DATAPOOL.ROOT.Questlist, quest.current_id ); }
		}

		public Datapool.Staticdata.Questlist[ ] ClearQuestList()
		{
			if ( this.quest == null )
			{
				return new Datapool.Staticdata.Questlist[ 0 ];
			}
			
			// Missing entries are dropped, and the rest are sorted by descending ID, so IDs 3, 7,
			// 5 come back as 7, 5, 3.
			return cacheQuestList ?? ( cacheQuestList = this.quest.clear
				.Select( quest_id => DatapoolFinderEx.findById( DATAPOOL.ROOT.Questlist, quest_id ) )
				.Where( q => q != null )
				.OrderByDescending( q => q.ID )
				.ToArray() );
		}

		public Datapool.Staticdata.Otukailist[ ] ClearOtukaiList()
		{
			if ( this.quest == null )
			{
				return new Datapool.Staticdata.Otukailist[ 0 ];
			}

			// Failed lookups are kept here, so entries may be null and they follow the stored ID
			// order.
			return cacheOtukaiList ?? ( cacheOtukaiList = this.quest.otukai
				.Select( otukai_id => DatapoolFinderEx.findById( DATAPOOL.ROOT.Otukailist, otukai_id ) )
				.ToArray() );
		}

		public Datapool.Staticdata.Otukailist[] SD_OtukaiList()
		{
			return cacheOtukaiListAll ?? ( cacheOtukaiListAll = DATAPOOL.ROOT.Otukailist.Select( x => x.Value ).ToArray() );
		}

		public bool isNull { get{ return quest == null; } }
	}
}
