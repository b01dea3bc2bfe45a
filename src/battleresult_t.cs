/*
 * Data holder for one battle's result: quest progress, room and stage, the reward arrays, user
 * data changes, gold, experience and partner gains. isSinglePlay is derived from the room ID.
 */
using Codex.Quest;
using System.Collections;
using System.Collections.Generic;

public class battleresult_t {
    public battleresult_t () {
    }


    /// <summary>
    /// クエスト進行集計
    /// </summary>
    public IEnumerable<Codex.Quest.QuestChangeInfo> questChange { get; set; }

    /// <summary>
    /// バトルのルームID
    /// </summary>
    public string roomId { get; set; }

    /// <summary>
    /// バトルの会場のステージNo
    /// </summary>
    public int stageId { get; set; }

    /// <summary>
    /// シングルプレイかどうか
    /// </summary>
    public bool isSinglePlay {
        get {
            // True only for the "single" room when the match setting is not NPC multi; roomId must
            // be non-null before this is read, since Equals is called on it.
            return roomId.Equals("single") && !DATAPOOL.ROOT.matchSetting.IsNpcMulti();
        }
    }
    
    /// <summary>
    /// Array properties stay null until assigned; the constructor sets nothing.
    /// </summary>
    public battleresult_item_t [] reward { get; set; }
    public battleresult_item_t [] nc_reward { get; set; }
	public battleresult_item_t [] sp_reward { get; set; }
    public battleresult_item_t [] first_sp_reward { get; set; }
    public battleresult_item_t [] first_reward { get; set; }
    public battleresult_luck_reward_t [] luck_reward { get; set; }
    public battleresult_named_item_t [] hst_reward { get; set; }
    public battleresult_userdata_changes_t [] userdata_changes { get; set;}

    public battleresult_item_t [] dropped { get; set; }
    public int getgold { get; set; }
    public int dropgold { get; set; }
    public battleresult_guardian_get_exp_t [] guardian_get_exp { get; set; }
    public int player_get_exp {get; set;}
    public int gdexp_mag { get; set; }

    /// <summary>
    /// パートナー経験値獲得
    /// </summary>
    public battleresult_partners_t [] partners { get; set; }
    public int first_meet_bonus { get; set; }
}
