/*
 * Holds the shared matching state (play style, deck, password, room identity and the three room
 * conditions), with display texts computed from the conditions.
 */
using UnityEngine;
using UniRx;
using Valkyrie;
using Newtonsoft.Json;

namespace Codex.Matching{
	public partial class MatchingSetting:IMatching{
		private PlayStyle ps;
		public PlayStyle playStyle{
			get{return ps;}
			set{ps=value;}
		}
		public int stageId{get;set;}
		public int deckIndex {get;set;}
		public bool matchingDeck;
		public int needPassword {get;set;}
		public bool needPass{get{return needPassword==1;}}
		/// <summary>
		/// The getter builds a new array {roomRange, roomTarget, roomPurpose} on each read, so
		/// changing that array changes nothing; the setter needs at least three values in that
		/// order.
		/// </summary>
		public int[] roomSettings{get{return new[]{roomRange,roomTarget,roomPurpose};}
			set{
				roomRange = value[0];
				roomTarget = value[1];
				roomPurpose = value[2];
			}
		}
		public string password {get;set;}
		public int roomRange{get;set;}
		public int roomTarget{get;set;}
		public int roomPurpose{get;set;}
		private SearchRoomResult _searchRoom;
		public RoomInfo roominfo {private get;set;}
		/// <summary>
		/// Prefers the joined room's name, then the searched room's roomId, and falls back to "0"
		/// when both are null.
		/// </summary>
		public string roomId{get{
				return roominfo!=null?roominfo.name:searchRoom!=null?searchRoom.roomId:"0";
				}}
		public SearchRoomResult searchRoom{private get{return _searchRoom;}
			// Setting a search result also copies its password, and clearing it resets password to
			// empty.
			set{
				_searchRoom=value;
				if(_searchRoom!=null){
					password = _searchRoom.password;
				}else{
					password = string.Empty;
				}
			}
		}

		public bool roomOwner{get;set;}

		public bool isKickFromRoom;

		public UniRx.BoolReactiveProperty isPauseTimerRp = new BoolReactiveProperty(false);

		/// <summary>
		/// The display texts are computed from the current condition values and kept out of JSON.
		/// </summary>
		[JsonIgnore]
		public string roomRangeText{get{return MatchingExtension.toText(rules(CONSTPARAM.Roomrule.ENUM_room_condition_type.CONDITION_RANGE),roomRange);}}
		[JsonIgnore]
		public string roomTargetText{get{return MatchingExtension.toText(rules(CONSTPARAM.Roomrule.ENUM_room_condition_type.CONDITION_FOR),roomTarget);}}
		[JsonIgnore]
		public string roomPurposeText{get{return MatchingExtension.toText(rules(CONSTPARAM.Roomrule.ENUM_room_condition_type.CONDITION_GOAL),roomPurpose);}}

		public bool IsSingle(){return playStyle ==PlayStyle.Style_Single;}
		public bool IsNpcMulti(){return playStyle ==PlayStyle.Style_NPC_Multi;}
		public bool IsMultiReq(){return playStyle ==PlayStyle.Style_MultiReq;}
		public bool IsMultiJoin (){return playStyle ==PlayStyle.Style_MultiJoin;}
		public bool IsPauseTimerRp{get{return isPauseTimerRp.Value;}}
	}
}
