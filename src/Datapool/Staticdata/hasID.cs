namespace Datapool.Staticdata
{
	/// <summary>
	/// Marks a static-data row keyed by an int ID; each row type declares its own ID.
	/// </summary>
	public interface hasID
	{
	}
}
