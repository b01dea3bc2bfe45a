using Codex.Operation;

namespace Codex.Matching
{
    /// <summary>
    /// ルーム作成時のデータ
    /// </summary>
    public class MatchingReceptionSetting
    {
        /// <summary>
        /// ルーム新規作成or作成済みのルームに入るの判定
        /// </summary>
        public bool isCreate { get; set; }

        /// <summary>
        /// 選択しているデッキ
        /// </summary>
        public int deckIndex { get; set; }

        /// <summary>
        /// ルームID
        /// </summary>
        public string roomId { get; set; }

        /// <summary>
        /// 入室時使用するパスワード
        /// </summary>
        public string password { get; set; }
    }
}
