namespace Codex
{
	/// <summary>
	/// A treasure spot on the map: can be mined now, is waiting for its spawn time, or has used up
	/// its play limit.
	/// </summary>
	public enum MineState
	{
		Disable,
		Minable,
		CoolTime,
	}
}
