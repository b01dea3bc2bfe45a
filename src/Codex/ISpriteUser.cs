namespace Codex
{
	/// <summary>
	/// An owner of loaded sprite sheets (a marker): SpriteLoader keeps a sheet while one of its users
	/// lives (an engine object that has not been destroyed).
	/// </summary>
	public interface ISpriteUser
	{
	}
}
