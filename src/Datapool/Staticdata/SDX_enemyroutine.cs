namespace Datapool.Staticdata
{
	/// <summary>
	/// An enemy's action routine (normal act or angry): useab[i] is the weight of the enemy's i-th
	/// ability.
	/// </summary>
	public interface SDX_enemyroutine
	{
		int[] useab { get; }
	}
}
