namespace Datapool.Staticdata
{
	/// <summary>
	/// Marks a static-data row keyed by a long ID; each row type declares its own ID.
	/// </summary>
	public interface hasLID
	{
	}
}
