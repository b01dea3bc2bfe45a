/*
 * Turns one room-search response into the text and id properties of IMatching. Each property reads
 * the wrapped response on every access. Stage, area and leader guardian are looked up again in
 * DATAPOOL.ROOT each time, and nothing is cached.
 */
using Datapool.Staticdata;

namespace Codex.Matching
{
	public class SearchRoomResult:IMatching
	{
		public SearchRoomResult(response_wantedroom_t r){
			response = r;
		}
		private response_wantedroom_t response { get; set; }

		/// <summary>
		/// Goal and target styles become text through the room rule for the matching condition
		/// type.
		/// </summary>
		public string purposeText { get { return rules(CONSTPARAM.Roomrule.ENUM_room_condition_type.CONDITION_GOAL).toText(response.style_goal); } }
		public string targetText { get { return rules(CONSTPARAM.Roomrule.ENUM_room_condition_type.CONDITION_FOR).toText(response.style_for); } }

		public string member { get { return response.member_num.ToString(); } }
		public string username { get { return response.user_name; } }
		public string stagename { 
			get
			{
				// An unknown stage_id falls back to stage 1, so a stage missing from the list
				// still yields a name.
				var stage = DATAPOOL.ROOT.Stagelist.findById(response.stage_id);
				if (stage == null)
				{
					stage = DATAPOOL.ROOT.Stagelist.findById(1);
				}
				return stage.name;
			}
		}
		public string areaname { 
			get
			{
				var stage = DATAPOOL.ROOT.Stagelist.findById(response.stage_id);
				if (stage == null)
				{
					stage = DATAPOOL.ROOT.Stagelist.findById(1);
				}
				// The area is found from the resolved stage's area_id, with the same stage-1
				// fallback as stagename.
				int areaId = stage.area_id;
				var area = DATAPOOL.ROOT.Arealist.findById(areaId);
				return area.name;
			}
		}
		public string roomId { get { return response.photon_room_id; } }
		public string ownerId { get { return response.user_id; } }
		public Player_guardian leaderGuardian { get { return DATAPOOL.ROOT.Player_guardian.findById(response.leader_g_data_id); } }
		public string leaderLevel { get { return response.leader_g_level.ToString(); } }
		public string leaderUUID { get { return response.leader_g_uuid; } }
		public string password { get { return response.privatekey; } }
		public int oucrown { get { return response.oucrown; } }
	}
}
