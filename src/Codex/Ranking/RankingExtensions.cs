/*
 * Extension methods for the cached ranking data and its info block. SetCacheTable merges a freshly
 * received ranking_type_t into the cache, replacing only the section the request type names and
 * recording that request's update time, while ConfirmIsCached checks those same sections.
 * RankingTableList turns a cached list into indexed RankingTableData rows, and the ranking_info_t
 * helpers turn Unix stamps and event ids into dates, localized strings and event static data.
 */
using UniRx;
using System.Linq;
using System.Collections.Generic;
using Datapool.Staticdata;
using System;

namespace Codex.Ranking 
{
    public static class RankingExtensions
    {
        /// <summary>
        /// The caller must keep the returned value: when self is null newData itself comes back,
        /// and the default case swaps in newData. A null newData logs an error and leaves the cache
        /// as is, and neither early return records a cache time.
        /// </summary>
        public static ranking_type_t SetCacheTable(this ranking_type_t self, ranking_type_t newData, RANKING_REQUEST_TYPE type)
        {
            if (newData == null)
            {
                CodexUtil.ELog(string.Format("新規データがnullです"));
                return self;
            }
            if (self == null)
            {
                return newData;
            }
            // Current-period requests are stamped with the aggregation time chosen by
            // LastUpdateTime; the two last-time cases below override it with lasttime_stamp.
            var time = newData.info.LastUpdateTime();
            switch (type)
            {
                case RANKING_REQUEST_TYPE.TROPHY_NEAR:
                    self.current.near = newData.current.near;
                    break;
                case RANKING_REQUEST_TYPE.TROPHY_TOP50:
                    self.current.top = newData.current.top;
                    break;
                case RANKING_REQUEST_TYPE.EVENT_NEAR:
                    self.current.near = newData.current.near;
                    break;
                case RANKING_REQUEST_TYPE.EVENT_TOP50:
                    self.current.top = newData.current.top;
                    break;
                case RANKING_REQUEST_TYPE.LAST_TIME_EVENT_NEAR:
                    self.lasttime.near = newData.lasttime.near;
                    time = newData.info.lasttime_stamp;
                    break;
                case RANKING_REQUEST_TYPE.LAST_TIME_EVENT_TOP50:
                    self.lasttime.top = newData.lasttime.top;
                    time = newData.info.lasttime_stamp;
                    break;
                case RANKING_REQUEST_TYPE.INFO:
                    self.info = newData.info;
                    break;
                default:
                    // Any request type not listed replaces the whole cache with the new data.
                    self = newData;
                    break;
            }
            // The time is stored under the request type, so each section keeps its own update
            // time.
            TemporarilySaved.RankingRequestCacheTime.UpdateSafe(type, time);

            // The player's own entry is taken from every response: current.self unless this is a
            // last-time request or it came back empty, otherwise lasttime.self when present, so a
            // current request with empty current.self can still update lasttime.self.
            if (!newData.current.self.NullOrEmpty() && type != RANKING_REQUEST_TYPE.LAST_TIME_EVENT_NEAR && type != RANKING_REQUEST_TYPE.LAST_TIME_EVENT_TOP50) {
                self.current.self = newData.current.self;
            } 
            else if (!newData.lasttime.self.NullOrEmpty()) {
                self.lasttime.self = newData.lasttime.self;
            }
            return self;
        }

        /// <summary>
        /// True when the section that SetCacheTable fills for this request type holds data; INFO
        /// needs only a non-null info, and any other type counts as not cached.
        /// </summary>
        public static bool ConfirmIsCached(this ranking_type_t self, RANKING_REQUEST_TYPE type)
        {
            if (self == null)
            {
                return false;
            }
            switch (type)
            {
                case RANKING_REQUEST_TYPE.TROPHY_NEAR:
                    return !self.current.near.NullOrEmpty();
                case RANKING_REQUEST_TYPE.TROPHY_TOP50:
                    return !self.current.top.NullOrEmpty();
                case RANKING_REQUEST_TYPE.EVENT_NEAR:
                    return !self.current.near.NullOrEmpty();
                case RANKING_REQUEST_TYPE.EVENT_TOP50:
                    return !self.current.top.NullOrEmpty();
                case RANKING_REQUEST_TYPE.LAST_TIME_EVENT_NEAR:
                    return !self.lasttime.near.NullOrEmpty();
                case RANKING_REQUEST_TYPE.LAST_TIME_EVENT_TOP50:
                    return !self.lasttime.top.NullOrEmpty();
                case RANKING_REQUEST_TYPE.INFO:
                    return self.info != null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Picks the last-time or current table by view type, then self, near or otherwise top, and
        /// wraps each entry with its zero-based position, so a near list of three entries gives
        /// rows indexed 0, 1 and 2. A null cache is logged and yields an empty list.
        /// </summary>
        public static List<RankingTableData> RankingTableList(this ranking_type_t self, RANKING_TABLE_TYPE table_type, RANKING_VIEW_TYPE view_type)
        {
            if (self == null)
            {
                CodexUtil.DLog(string.Format("ランキングデータがありません"));
                return new List<RankingTableData>();
            }

            var currentTable = view_type == RANKING_VIEW_TYPE.LAST_TIME_EVENT ? self.lasttime : self.current;
            var data = table_type == RANKING_TABLE_TYPE.SELF
                     ? currentTable.self
                         : table_type == RANKING_TABLE_TYPE.NEAR
                         ? currentTable.near
                         : currentTable.top;
            var list = data.Select((ranking_one_t one, int index) => new RankingTableData(index, one, view_type)).ToList();
            return list;
        }

        /// <summary>
        /// An event id of 0 means there is no current event; IsValidEventLastTime applies the same
        /// rule to the previous event.
        /// </summary>
        public static bool IsValidEvent(this ranking_info_t self)
        {
            return self.current_rid != 0;
        }

        public static bool IsValidEventLastTime(this ranking_info_t self)
        {
            return self.lasttime_rid != 0;
        }

        public static Eventranking CurrenEventSD(this ranking_info_t self)
        {
            return DATAPOOL.ROOT.Eventranking.findById(self.current_rid);
        }

        public static Eventranking LastTimeEventSD(this ranking_info_t self)
        {
            return DATAPOOL.ROOT.Eventranking.findById(self.lasttime_rid);
        }

        /// <summary>
        /// current_table selects which aggregation stamp is live: any nonzero value reads
        /// addup_stamp_1, 0 reads addup_stamp_0.
        /// </summary>
        public static long LastUpdateTime(this ranking_info_t self)
        {
            var time = self.current_table != 0
                      ? self.addup_stamp_1
                          : self.addup_stamp_0;
            return time;
        }

        public static DateTime LastUpdateDate(this ranking_info_t self)
        {
            var date = TimeUtils.Unix2DateTime(self.LastUpdateTime());
            return date;
        }

        /// <summary>
        /// M/d gives month and day without leading zeros, and HH:mm gives a zero-padded 24-hour
        /// time.
        /// </summary>
        public static string LastUpdateDateStr(this ranking_info_t self)
        {
            var str = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.UPDATES_RANKING9,
                                              self.LastUpdateDate().ToString("M/d"),
                                              self.LastUpdateDate().ToString("HH:mm"));
            return str;
        }

        public static DateTime LastUpdateDateLastTime(this ranking_info_t self)
        {
            var time = self.lasttime_stamp;
            var date = TimeUtils.Unix2DateTime(time);
            return date;
        }

        public static string LastUpdateDateLastTimeStr(this ranking_info_t self)
        {
            var str = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.UPDATES_RANKING9,
                                              self.LastUpdateDateLastTime().ToString("M/d"),
                                              self.LastUpdateDateLastTime().ToString("HH:mm"));
            return str;
        }

        public static DateTime EventStartDate(this ranking_info_t self)
        {
            var date = TimeUtils.Unix2DateTime(self.start_stamp);
            return date;
        }

        public static DateTime EventEndDate(this ranking_info_t self)
        {
            var date = TimeUtils.Unix2DateTime(self.end_stamp);
            return date;
        }

        /// <summary>
        /// Fills a four-slot localized text with start day, start time, end day and end time, in
        /// that order.
        /// </summary>
        public static string EventOpenTime(this ranking_info_t self)
        {
            return TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.UPDATES_RANKING10
                , self.EventStartDate().ToString("M/d")
                , self.EventStartDate().ToString("HH:mm")
                , self.EventEndDate().ToString("M/d")
                , self.EventEndDate().ToString("HH:mm")
            );
        }


        /// <summary>
        /// Collects the guardian ids shown in one table, skipping empty rows and dropping repeats,
        /// so rows with ids 5, 5 and 7 give 5 and 7. The table type must be a key of the
        /// dictionary, or the indexer throws.
        /// </summary>
        public static int[] guardianId(this Dictionary<RANKING_TABLE_TYPE, List<RankingTableData>> self, RANKING_TABLE_TYPE type)
        { 
            return self[type].Where(info => !info.IsNull).Select(info => info.gInfo.sd.ID).Distinct().ToArray();
        }

        /// <summary>
        /// These three predicates sort request types into trophy, current-event and last-time-event
        /// groups; INFO belongs to none of them.
        /// </summary>
        public static bool IsTrophyRequest(this RANKING_REQUEST_TYPE self)
        {
            return self == RANKING_REQUEST_TYPE.TROPHY_NEAR 
                || self == RANKING_REQUEST_TYPE.TROPHY_TOP50;
        }

        public static bool IsEventRequest(this RANKING_REQUEST_TYPE self)
        {
            return self == RANKING_REQUEST_TYPE.EVENT_NEAR 
                || self == RANKING_REQUEST_TYPE.EVENT_TOP50;
        }

        public static bool IsLastTimeEventRequest(this RANKING_REQUEST_TYPE self)
        {
            return self == RANKING_REQUEST_TYPE.LAST_TIME_EVENT_NEAR 
                || self == RANKING_REQUEST_TYPE.LAST_TIME_EVENT_TOP50;
        }
    }
}
