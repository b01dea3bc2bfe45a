/*
 * Turns each battle-result partner entry into per-partner display data and aggregates them for the
 * friend page. Whether the page shows depends on whether any partner is not a friend or carries a
 * positive first-user flag.
 */
using UnityEngine;
using System.Linq;
using Datapool.Staticdata;

namespace Codex
{
    public class FriendPageData
    {
        public int cdxcoin; //cdxcoin値
        public ResultFriendData[] friendData;

        //コンストラクタ
        public FriendPageData(battleresult_t result)
        {
            friendData = result.partners.Select( pt => new ResultFriendData(pt)).ToArray();

            // cdxcoin is the sum of the firstUser values over all partners. With flags of 1, 0 and
            // 1 it is 2, the same as FirstUserNum.
            cdxcoin = friendData.Select(f => f.firstUser).Sum();
        }

        public int FirstUserNum() { return friendData.Count(f => f.firstUser > 0); }

        public bool IsFirstUser() { return FirstUserNum() > 0; }

        /// <summary>
        /// An empty partner list makes both tests false, so the request page is not shown.
        /// </summary>
        public bool IsShowFriendReqPage() { return IsNonFiendUser() || IsFirstUser(); }

        public bool IsNonFiendUser() { return friendData.Any(f => f.isFriend == false); }

    }

    //---------------------------------
    //フレンド用データ
    [System.Serializable]
    public class ResultFriendData
    {
        //パートナー情報
        battleresult_partners_t partner;

        public int firstUser; //ファーストユーザー 未使用の時は0 使用中は1
        public string name; //名前
        public bool isFriend; //フレンドかどうか 1はtrueで0はfalse
        public int level; //レベル
        public Player_guardian sdata; //ガーディアン情報
        public string uid; //UID
        public string friendId; //POSTに使うフレンドID
        public int ucrown; //王冠（王冠ガチャで使用

        //コンストラクタ
        public ResultFriendData(battleresult_partners_t pt)
        {
            partner = pt;
            firstUser = pt.first; //ファーストユーザー 未使用の時は0 使用中は1
            name = pt.nameplate; //名前
            uid = pt.uid; //UID
            isFriend = pt.friend == 1 ? true : false; //フレンドかどうか 1はtrueで0はfalse
            // The guardian's static data comes from the shared data pool by id, not from the
            // partner entry itself.
            sdata = DATAPOOL.ROOT.Player_guardian.findById(pt.gd_data_id);
            level = pt.gd_level; //レベル
            ucrown = pt.ucrown; //王冠
        }
    }
}
