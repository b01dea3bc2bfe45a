/// <summary>
/// Base of the battle-init item records. x holds rows of values; the rarity is the first value of
/// the last row.
/// </summary>
public abstract class battlesysteminit_item_abs_t {
	public int[][] x { get; set; }
}
