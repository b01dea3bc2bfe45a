namespace Codex
{
	/// <summary>
	/// The map screen as its quest icons see it: a tapped icon starts the errand's story there.
	/// </summary>
	public interface IMapScreen
	{
		void AdventureStart(int questId, int otukaiId);
	}
}
