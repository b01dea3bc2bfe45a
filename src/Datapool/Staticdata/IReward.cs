using UnityEngine;

namespace Datapool.Staticdata
{
	/// <summary>
	/// A static-data row that can be handed out as a reward (item, stone, orb, gear, guardian…).
	/// </summary>
	public interface IReward
	{
		int ItemId();
		string Name();
		string Tpsheet();
		Sprite Sprite();
		Material Material();
		Sprite TreasureBox(bool isLarge, bool isStageDrop = false);
	}
}
