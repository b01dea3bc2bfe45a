/*
 * Decides whether home and shop banners should be shown, and maps banner types to image folders. A
 * time-management id of 0 always passes. Any other id passes unless its period reports OUTSIDE. A
 * shop banner passes only when at least one of its listed sale entries is enabled and in its sale
 * period, has no debug or JP flag, and is not sold out by its own purchase record or through its
 * group. BannerInfo gives home and shop banner rows one shape, and shop rows are always typed
 * PACK.
 */
using System;
using Datapool.Staticdata;
using System.Linq;
using System.Collections.Generic;
using Codex.shop;

namespace Codex
{
    public static class BannerInfoExtension
    {
        /// <summary>
        /// A zero id skips the time-management lookup, so the banner always shows.
        /// </summary>
        public static bool CheckDisplay(this int tm_id)
        {
            if (tm_id == 0)
            {
                return true;
            }

            var tm = DATAPOOL.ROOT.Timemanagement.findById(tm_id);
            return TimeUtils.CheckEvent(tm) != (int)Timemanagement.ADD_TYPE.OUTSIDE;
        }

        public static bool CheckShopDisplay(int id)
        {
            var json = DATAPOOL.ROOT.Shopbanner.findById(id);
            if (json == null)
            {
                return false;
            }
            // A shop banner without a sale-id list is shown without checking any sale entry.
            if (json.shop_sell_id == null)
            {
                return true;
            }

            // Only these filtered entries count. A listed id not found here is skipped in both
            // passes below.
            var sellIdRawList =
                DATAPOOL.ROOT.Shop_sell
                    .OrderBy(x => x.Value.priority)
                    .Where(x => x.Value.is_enable == (int)Datapool.Staticdata.Shop_sell.ENABLE_FLAG.ENABLE && !string.IsNullOrEmpty(x.Value.product_id))
                    .Where(x => x.Value.IsInSalePeriod())
                    .Select(x => x.Value);
            var sellIdList = sellIdRawList.ToList();
            sellIdList = sellIdList.Where(x => x.is_debug == (int)Datapool.Staticdata.Shop_sell.DEBUG_FLAG.OFF).ToList();
            sellIdList = sellIdList.Where(x => x.is_jp == (int)Datapool.Staticdata.Shop_sell.JP_FLAG.OFF).ToList();

            // First pass: collect the group of every listed item whose purchase record has reached
            // its buy limit, so the other items in that group are hidden too. Only positive group
            // ids are collected, which keeps group 0 from acting as a shared group.
            List<int> soldOutGroups = new List<int>();
            foreach (var sellId in json.shop_sell_id)
            {
                var item = sellIdList.FirstOrDefault(x => sellId == x.ID);

                if (object.Equals(item, null))
                {
                    continue;
                }

                if (DATAPOOL.ROOT.uselimit != null)
                {
                    var useLimit = DATAPOOL.ROOT.uselimit.shop.FirstOrDefault(
                        x => x.itemid == item.ID && item.group_id > 0 && x.count >= item.buylimit);
                    if (useLimit != null)
                    {
                        soldOutGroups.Add(item.group_id);
                    }
                }
            }

            // Second pass counts items still buyable. Example: ids 10 and 11 share group 3, and
            // item 10 has reached its limit. Item 10 is skipped by its own record and item 11 by
            // the sold-out group, so count stays 0 and the banner is hidden.
            int count = 0;
            foreach (var sellId in json.shop_sell_id)
            {
                var item = sellIdList.FirstOrDefault(x => sellId == x.ID);

                if (object.Equals(item, null))
                {
                    continue;
                }


                if (DATAPOOL.ROOT.uselimit != null)
                {
                    var useLimit = DATAPOOL.ROOT.uselimit.shop.FirstOrDefault(
                        x => x.itemid == item.ID && x.count >= item.buylimit);
                    if (useLimit != null)
                    {
                        continue;
                    }
                }

                // FirstOrDefault yields 0 when the group is absent, and 0 is never collected, so
                // only a sold-out positive group skips the item.
                int group = soldOutGroups.FirstOrDefault(groupId => groupId == item.group_id);
                if (group > 0)
                {
                    continue;
                }

                count++;
            }
            if (count > 0)
            {
                return true;
            }
            return false;
        }

        public static string GetBannerImageDirectoryPath(int type)
        {
            var basePath = "IMG/Banner/";
            switch (type)
            {
                    case (int)BannerInfo.BANNER_TYPE.GACHA:
                    basePath += "Gacha/";
                    break;
                case (int)BannerInfo.BANNER_TYPE.QUEST:
                    basePath += "EventQuest/";
                    break;
                case (int)BannerInfo.BANNER_TYPE.STAGE:
                    basePath += "EventStage/";
                    break;
                case (int)BannerInfo.BANNER_TYPE.TOPIC:
                    basePath += "Topic/";
                    break;
                case (int)BannerInfo.BANNER_TYPE.PACK:
                    basePath += "Pack/";
                    break;
                // An unknown type is logged, and the bare base folder is returned.
                default:
                    UnityEngine.Debug.LogError("bannerTypeError " + type);
                    break;
            }

            return basePath;
        }
    }

    public class BannerInfo
    {
        public enum BANNER_TYPE
        {
            GACHA = 1,
            QUEST = 2,
            STAGE = 3,
            TOPIC = 4,
			PACK = 5,
        };

        public int ID { get; set; }

        public string banner { get; set; }

        public int jump_point { get; set; }

        public int priority { get; set; }

        public int tm_id { get; set; }

        public int type { get; set; }
    
        /// <summary>
        /// True for every type except PACK, so banners built from shop rows never count here.
        /// </summary>
        public bool isHomeBaner
        {
            get { return type != (int)BANNER_TYPE.PACK; }
        }

        public BannerInfo(Homebanner h)
        {
            ID = h.ID;
            banner = h.banner;
            jump_point = h.jump_point;
            priority = h.priority;
            tm_id = h.tm_id;
            type = h.type;
        }

        /// <summary>
        /// jump_point is not copied and stays 0, and the type is forced to PACK whatever the source
        /// row holds.
        /// </summary>
        public BannerInfo(Shopbanner s)
        {
            ID = s.ID;
            banner = s.banner;
            priority = s.priority;
            tm_id = s.tm_id;
            type = (int)BANNER_TYPE.PACK;
        }
	}
}
