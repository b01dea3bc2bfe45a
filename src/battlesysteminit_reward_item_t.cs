/// <summary>
/// Reward entry whose __type casts the integer z to ENUM_battlerewardtype; any int passes through,
/// even one that matches no member.
/// </summary>
public class battlesysteminit_reward_item_t: battlesysteminit_item_abs_t {
	internal CONSTPARAM.ENUM_battlerewardtype __type {
		get {
			return ((CONSTPARAM.ENUM_battlerewardtype)z);
		}
	}
	public int z { get; set; }
}
