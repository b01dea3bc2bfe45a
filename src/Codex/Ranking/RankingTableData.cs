/*
 * Wraps one ranking row as the data behind a ranking table cell, exposes its fields through
 * read-only properties, and resolves guardian info once in the constructor. RankingTableView keeps
 * a list of these, finds the entry whose isMine is true, and uses its cellIndex to scroll to the
 * current user's row.
 */
using System;
using static DATAPOOL;
namespace Codex.Ranking
{
    [Serializable]
    public class RankingTableData
    {
        public int cellIndex;

        ranking_one_t rdata;

        public RankingTableData(int index,ranking_one_t data, RANKING_VIEW_TYPE type)
        {
            // The cell index is stored one-based, so an index of 0 gives cellIndex 1;
            // RankingTableView subtracts 1 to get the row position back.
            this.cellIndex = index+1;
            rdata = data;
            RankingType = type;
            // rdata must be assigned before this check because isEnableLongTap reads rdata.deck.
            // With a deck attached, guardian info comes from the deck's cached gd; otherwise it is
            // looked up by gid in the player guardian pool.
            if (isEnableLongTap)
            {
                _gInfo = new PlayerGuardianInfo(rdata.deck.cache.gd);
            }
            else
            {
                _gInfo = new PlayerGuardianInfo(DATAPOOL.ROOT.Player_guardian.findById(rdata.gid));
            }
        }

        public int event_rank {
            get {
                return rdata.rank;
            }
        }

        PlayerGuardianInfo _gInfo;
        public PlayerGuardianInfo gInfo {
            get {
                    return _gInfo;
            }
        }
        public string UserName {
            get {
                return rdata.name;
            }
        }
        public int UserRank {
            get {
                return rdata.p_rank;
            }
        }
        public int ClearNum {
            get {
                return rdata.mighty;
            }
        }
        public int EventPoint {
            get {
                return rdata.point;
            }
        }
        public bool isMine {
            get {
                // True when this row's uid equals the current user's uid, which is how the table
                // view picks the row to scroll to.
                return rdata.uid == UserData.data.uid;
                }
        }
        public bool isEnableLongTap {
            get {
                return rdata.deck != null;
            }
        }
        public bool IsNull
        {
            get
            {
                return rdata == null;
            }
        }

        public RANKING_VIEW_TYPE RankingType;

        public override string ToString()
        {
            return
                string.Format("[RankingTableData]::[cellIndex]{0}, [RankingType]{1}, [gInfo.ID]{2}, [event_rank]{3}, [UserName]{4}, [UserRank]{5}, [ClearNum]{6}, [EventPoint]{7}, [isMine]{8}, [isEnableLongTap]{9}",
                    cellIndex, RankingType, gInfo.ID, event_rank, UserName, UserRank, ClearNum, EventPoint, isMine, isEnableLongTap);
        }
    }
}
