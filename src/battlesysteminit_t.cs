using System.Collections.Generic;

/// <summary>
/// Battle scenario sent by map/stagestart and fakeroom/quickstart. guardian_order[0][0] is the
/// creator's uid, mmode 3 means fake multiplay, cc counts continues, clear_rewards is keyed by
/// uid (keys starting with '*' are not per-player).
/// </summary>
public class battlesysteminit_t {
	public int stage_id { get; set; }
	public int mmode { get; set; }
	public int cc { get; set; }
	public battlesysteminit_guardian_t[] guardian { get; set; }
	public string[][] guardian_order { get; set; }
	public battlesysteminit_waves_meta_t[] waves_meta { get; set; }
	public int[] boss_hps { get; set; }
	public Dictionary<string, battlesysteminit_reward_UU_t> clear_rewards { get; set; }
}
