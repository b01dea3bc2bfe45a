/*
 * Turns present-box records into HomeExtraData reward objects. The three extension methods project
 * a box's history list, its unread list, or the successful entries of an open result.
 * HomeRewardData passes item id, type and count to CodexRewardData and copies the box fields into
 * serialized read-only fields so they can be inspected.
 */
namespace Codex.Home
{
    using System.Collections.Generic;
    using Datapool.Staticdata;
    using SampleClassLibrary;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Linq;
    using Debug = UnityEngine.Debug;

    public static class HomeExtensions
    {
        /// <summary>
        /// The Select is lazy, so each enumeration builds new HomeExtraData objects.
        /// </summary>
        public static IEnumerable<HomeExtraData> HistoryArray(this presentbox_enum_t self)
        {
            return self.history
                .Select(item => new HomeExtraData(item));
        }

        public static IEnumerable<HomeExtraData> UnreadArray(this presentbox_enum_t self)
        {
            return self.unread
                .Select(item => new HomeExtraData(item));
        }

        public static IEnumerable<HomeExtraData> OpenArray(this presentbox_open_result_t self)
        {
            return self.success
                .Select(item => new HomeExtraData(item));
        }
    }

    public class HomeExtraData : HomeRewardData<presentbox_enum_box_t>{
        
        public HomeExtraData(presentbox_enum_box_t t) : base(t){ }
    }

    public class HomeRewardData<T> : CodexRewardData where T : presentbox_enum_box_t
    {
        protected T home_t;

        [SerializeField, ReadOnly]
        private string box_id;

        [SerializeField, ReadOnly]
        private int cause_type;

        [SerializeField, ReadOnly]
        private int is_get;

        [SerializeField, ReadOnly]
        private int is_open;

        [SerializeField, ReadOnly]
        private int stamp;

        [SerializeField, ReadOnly]
        private string uid;

        /// <summary>
        /// The box fields are copied once at construction, so the mirrored values are a snapshot of
        /// t at that point.
        /// </summary>
        public HomeRewardData(T t) : base(t.item_id, t.item_type, t.item_num) {

            home_t = t;
            box_id = home_t.box_id;
            cause_type = home_t.cause_type;
            is_get = home_t.is_get;
            is_open = home_t.is_open;
            stamp = home_t.stamp;
            uid = home_t.uid;
        }
    }
}
