/*
 * Wraps one held soul-stone record together with its matching Magicstone data. Assigning st looks
 * up the Magicstone whose ID equals the record's id and caches it in sd. Every property except Num
 * reads that cached entry, while Num reads the held count from the record itself.
 */
using Datapool.Staticdata;

namespace Codex
{
    public class ItemStoneInfo
    {
        private item_stone_t _s;

        //魂玉情報
        public ItemStoneInfo(item_stone_t t)
        {
            st = t;
        }

        public item_stone_t st
        {
            private get { return _s; }
            set
            {
                // Setting st is the only way sd gets assigned, so replacing the record always
                // refreshes the cached stone data.
                _s = value;
                //魂玉データ
                sd = DatapoolFinderEx.findById<Magicstone, int>(DATAPOOL.ROOT.Magicstone, _s.id);
            }
        }

        //魂玉データ
        public Magicstone sd { get; private set; }

        //魂玉ID
        public int ID
        {
            get { return sd.ID; }
        }

        //効果値
        public int EffPoint
        {
            get { return sd.effect_point; }
        }

        //効果種別
        public int EffType
        {
            get { return sd.effect_type; }
        }

        //説明
        public string Explain
        {
            get { return sd.explain; }
        }

        //Magicstone_t.type なのだが.....
        public int type
        {
            get { return sd.type; }
        }

        //経験魂玉か？
        public bool ExpStone()
        {
            // True only when the Magicstone type equals 2.
            return type == 2;
        }

        //名称
        public string Name
        {
            get { return sd.name; }
        }

        //所持数
        public int Num
        {
            get { return st.num; }
        }
    }
}//end of namespace
