/// <summary>
/// Read-only view of a guardian's level, combat stats, ability and buff arrays, numeric and string
/// ids and nameplate, so code can read them from any implementing source.
/// </summary>
public interface INurtureGuardianParams {
	int[] ability_has { get; }
	int[] buff_params { get; }
	int level { get; }
	int maxmp { get; }
	int maxsp { get; }
	int phyatk { get; }
	int phydef { get; }
	int hp { get; }
	int magatk { get; }
	int magdef { get; }
	int luck { get; }
	int data_id { get; }
	string unique_id { get; }
	string nameplate { get; }
}
