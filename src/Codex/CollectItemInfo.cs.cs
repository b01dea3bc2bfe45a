/*
 * Serializable holders for drop-item pickups: PlayerInfoRPC pairs an owner with an array of
 * CollectItemInfo, each carrying an owner and sp, hp and mp amounts.
 */
using System;

namespace Codex
{
	/// <summary>
	/// ドロップアイテムの取得時の情報を受け取るクラス
	/// </summary>
	[Serializable]
	public class PlayerInfoRPC {
		public CollectItemInfo[] info;
		public string owner;
	}

	[Serializable]
	public class CollectItemInfo {
		public string owner;
		public int sp;
		public int hp;
		public int mp;

		public override string ToString ()
		{
			return string.Format ("[CollectItemInfo: owner={0}, sp={1}, hp={2}, mp={3}]", owner, sp, hp, mp);
		}
	}
}
