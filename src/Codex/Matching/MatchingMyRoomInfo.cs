/*
 * Wraps one room_response_t for the matching screens. The constructor caches the owner uid and the
 * number of distinct guardian owners, builds the guardians display list, and writes the room's
 * stage id into the shared DATAPOOL.ROOT.matchSetting. The other properties read straight through
 * to the wrapped response, or to stage and rule data, so the object reflects the response it was
 * built from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Codex.Util;
using ServerDataDefine;
using Datapool;
using Datapool.Staticdata;


namespace Codex.Matching
{
    [Serializable]
    public class MatchingMyRoomInfo : IMatching
    {
        [UnityEngine.SerializeField]
        private string _roomOwner = null;
        [UnityEngine.SerializeField]
        private int _memberNum = 0;

        public List<MatchingRoomInfoGuardian> guardians = new List<MatchingRoomInfoGuardian>();

        public MatchingMyRoomInfo(room_response_t info)
        {
            my_roominfo = info;

            _roomOwner = my_roominfo.owner.uid;

            guardians = new List<MatchingRoomInfoGuardian>();
            // Counts distinct owners among the non-null guardians; for example, owners A, A, B
            // give 2. The branch below reads this value through memberNum, so it must be set
            // first.
            _memberNum = my_roominfo.guardians.Where(g => g != null).Select(g => g.owner).Distinct().Count();
            // With a single owner, only that owner's first guardian is kept and three null slots
            // follow, giving four entries. Any other count, including zero, adds every non-null
            // guardian.
            if (memberNum == 1)
            {
                foreach(var i in my_roominfo.guardians.Where(g=>g!=null).Take(1))
                {
                    guardians.Add(new MatchingRoomInfoGuardian(i));
                }
                for (int i = 0; i < 3; i++)
                {
                    guardians.Add(null);
                }
            }
            else
            {
                foreach (var i in my_roominfo.guardians.Where(g => g != null))
                {
                    guardians.Add(new MatchingRoomInfoGuardian(i));
                }
            }

            // Side effect on shared state: from here on, anything reading matchSetting.stageId
            // sees this room's stage.
            DATAPOOL.ROOT.matchSetting.stageId = stageId;
        }

        private room_response_t my_roominfo { get; set; }

        public string password { get { return my_roominfo.roomkey; } }

        public string room_id { get { return my_roominfo.room_id; } }

        /// <summary>
        /// パスワード入力ダイアログの利用が有効かどうか
        /// </summary>
        public bool usePassword { get { return my_roominfo.use_key == 1; } }

        public int stageId { get { return my_roominfo.stage_id; } }

        // ステージ名
        public string stageName { get { return DATAPOOL.ROOT.Stagelist.findById(my_roominfo.stage_id).name; } }
        // エリア名
        public string areaName { get { return DATAPOOL.ROOT.Stagelist.findById(stageId).AreaList().name; } }
        // 仲間ガーディアンID
        public int[] guardianIds { get { return my_roominfo.guardians.Select(g => g.data_id).ToArray(); } }

        public string rangeText { get { return this.rules(CONSTPARAM.Roomrule.ENUM_room_condition_type.CONDITION_RANGE).toText(my_roominfo.country); } }

        public string purposeText { get { return this.rules(CONSTPARAM.Roomrule.ENUM_room_condition_type.CONDITION_GOAL).toText(my_roominfo.style_goal); } }

        public string targetText { get { return this.rules(CONSTPARAM.Roomrule.ENUM_room_condition_type.CONDITION_FOR).toText(my_roominfo.style_for); } }

        /// <summary>
        /// Ordinal string comparison of the cached owner uid with the local player's uid.
        /// </summary>
        public bool IsRoomOwner { get { return (roomOwner.Equals(DATAPOOL.ROOT.uid)); } }

        // 一緒に冒険行く人
        public string roomOwner { get { return _roomOwner; } }
        public int memberNum { get { return _memberNum; } }
    }
}
