/// <summary>
/// State of a gear sub slot: holds a proc, open but empty, or not yet open (beyond the rarity).
/// </summary>
public enum SLOT_STATE
{
	FILL,
	EMPTY,
	LOCK,
}
