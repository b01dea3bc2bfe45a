/*
 * Looks up the hunt count and the reward level for a book id in the user's book records. Each
 * returns 0 when no record has that id.
 */
using System.Linq;
using Datapool;
using Codex;
using Datapool.Staticdata;

namespace Codex
{
	//図鑑データ系の拡張メソッド
	public static class dictionary_tExtensions{

        //----------
        #region ディクショナリー
        ///狩猟量
        public static int huntNum(this dictionary_t self, int bookId)
        {
            var num = self.book_reward.FirstOrDefault(b => b.id == bookId);
            return num != null ? num.cnt : 0;
        }
        ///狩猟報酬情報
        public static int huntRewardLevel(this dictionary_t self, int bookId)
        {
            var num = self.book_reward.FirstOrDefault(b => b.id == bookId);
            return num != null ? num.reward : 0;
        }
        #endregion
    }
}
