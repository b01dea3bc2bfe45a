/// <summary>
/// A proc slot of a gear (Codex.MainSlot or Codex.SubSlot): its Gear_proc row, value, rate and
/// the gear id it belongs to.
/// </summary>
public interface IGearSlot
{
	bool IsMainSlot();
	Datapool.Staticdata.Gear_proc GetSdProc();
	int ProcValue();
	int ProcRate();
	int SeriesId();
	string rankText();
}
