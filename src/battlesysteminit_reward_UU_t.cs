/// <summary>
/// Holds the eight reward lists of a battle setup, named like Areainfo's reward arrays. Each entry
/// is a battlesysteminit_reward_item_t, whose z gives the reward type.
/// </summary>
public class battlesysteminit_reward_UU_t {
	public battlesysteminit_reward_item_t[] sp_reward { get; set; }
	public battlesysteminit_reward_item_t[] reward { get; set; }
	public battlesysteminit_reward_item_t[] nc_reward { get; set; }
	public battlesysteminit_reward_item_t[] first_reward { get; set; }
	public battlesysteminit_reward_item_t[] hst_reward { get; set; }
	public battlesysteminit_reward_item_t[] luck_reward { get; set; }
	public battlesysteminit_reward_item_t[] luckb_reward { get; set; }
	public battlesysteminit_reward_item_t[] first_sp_reward { get; set; }
}
