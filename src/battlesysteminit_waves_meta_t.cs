/// <summary>
/// Holds wave metadata for battle setup as integer fields, integer arrays and a jagged f array. It
/// has no logic, so every value is kept exactly as assigned.
/// </summary>
public class battlesysteminit_waves_meta_t {
	public int cm { get; set; }
	public int t { get; set; }
	public int _n { get; set; }
	public int sc { get; set; }
	public int[] en { get; set; }
	public int bn { get; set; }
	public int[] el { get; set; }
	public int[] ex { get; set; }
	public int[] b { get; set; }
	public long _g { get; set; }
	public long _p { get; set; }
	public int vn { get; set; }
	public int[][] f { get; set; }
	public int[] q { get; set; }
}
