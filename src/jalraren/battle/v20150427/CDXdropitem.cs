using Ionic.Zlib;
using Ionic.Zip;
using Newtonsoft.Json;
using Datapool;
using LitJson;

namespace jalraren.battle.v20150427
{
	/// <summary>
	/// ドロップアイテム。
	/// </summary>
    public class CDXdropitem
    {
		/// <summary>
		/// アイテム配置ID
		/// </summary>
		/// <value>The drop identifier.</value>
		public int drop_id { get; set; }
        /// <summary>
        /// 個数
        /// </summary>
        /// <value>The item number.</value>
        public int item_num { get; set; }
        /// <summary>
        /// アイテムマスタID
        /// </summary>
        /// <value>The item identifier.</value>
        public int item_id { get; set; }
        /// <summary>
        /// アイテムの種類。
        /// </summary>
        /// <value>The item type.</value>
        public int item_type { get; set; }
        /// <summary>
        /// アイテムのレアリティ。殆どの場合null
        /// </summary>
        /// <value>The rarity.</value>
        public int? rarity { get; set; }
    }
}
