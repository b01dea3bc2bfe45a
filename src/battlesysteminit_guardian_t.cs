/// <summary>
/// One party slot of a battle: the owner's uid, the name plate shown in fake multiplay, the
/// guardian record and the abilities its gear grants.
/// </summary>
public class battlesysteminit_guardian_t {
	public string uid { get; set; }
	public string oname { get; set; }
	public guardian_t _params { get; set; }
	public battlesysteminit_guardian_ability_0_t[] g_ability { get; set; }
}
