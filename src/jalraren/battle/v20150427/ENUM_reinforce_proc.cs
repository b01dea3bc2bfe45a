namespace CONSTPARAM
{
	/// <summary>
	/// Reinforce keys the battle reads by name.
	/// </summary>
	public enum ENUM_reinforce_proc
	{
		/// <summary>
		/// Chance to rise again when the dead guardian's turn comes (ENUM_ability_proc.PS_SURVIVE_TURN).
		/// </summary>
		RE_GEGUJIPLUS = 3007,
	}
}
