namespace CONSTPARAM {
	/// <summary>
	/// Gear kind of each party-view slot, compared with Gear_main.body_region (ENUM_gear_parts).
	/// The last two slots open by reincarnation, as Leg (gear_equip_reincarnation[0]) and Other
	/// ([1]) do in DetailGearCell; Neck (2) is never used.
	/// </summary>
	public enum ENUM_gear_slot_type {
		HELMET = 1,
		WEAPON = 3,
		BRACELET = 4,
		RING = 5,
		NECKLE = 6,
	}
}
