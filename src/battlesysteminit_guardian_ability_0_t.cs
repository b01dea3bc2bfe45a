/// <summary>
/// One ability granted by a guardian's gear. A is an ability id (special ids 2000, 3002, 3003),
/// P a buff_param_id used when A is not positive, V the value, R the rate, L the turns (99 or
/// more: permanent) and T the trigger type.
/// </summary>
public class battlesysteminit_guardian_ability_0_t {
	public int A { get; set; }
	public int P { get; set; }
	public int V { get; set; }
	public int R { get; set; }
	public int L { get; set; }
	public int? T { get; set; }
}
