/// <summary>
/// What a friend cell does after its task: nothing, remove itself, or refresh its favourite mark.
/// </summary>
public enum FRIEND_CELL_ACTION
{
	None,
	Destroy,
	Selection,
}
