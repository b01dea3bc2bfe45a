/// <summary>
/// Magicstone.effect_type values (same numbers as CONSTPARAM.ENUM_stone_effecttype).
/// </summary>
public static class ItemStone
{
	public enum TABLE_TYPE
	{
		HP = 1,
		ATTACK = 2,
		DEFENCE = 3,
		MAGIC_ATTACK = 4,
		MAGIC_DEFENCE = 5,
		LUCK = 6,
		EXP = 7,
	}
}
