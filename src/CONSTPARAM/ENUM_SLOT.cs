namespace CONSTPARAM {
	/// <summary>
	/// Guardian gear slots by index: _01.._03 open with gear, _04/_05 by reincarnation; count is
	/// the number of slots. A guardian uses gear when its gear_lv[0] is at least not_gear.
	/// </summary>
	public enum ENUM_SLOT {
		_01 = 0,
		_02 = 1,
		_03 = 2,
		_04 = 3,
		_05 = 4,
		count = 5,
		not_gear = 1,
	}
}
