using System;
using System.Collections;

namespace Codex
{
	/// <summary>
	/// A gacha view of one tab (NormalGachaView, MiniGachaView) as GachaScreen drives it.
	/// </summary>
	public interface IGachaCell
	{
		IEnumerator CreateView(GachaData data);

		/// <summary>Emits the tab's data with the title of the draw button that was pressed.</summary>
		IObservable<GachaData> OnClickGachaButtonAsObservable();

		void SetActiveGachaButtons(bool enable = true);
	}
}
