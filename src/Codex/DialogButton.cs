namespace Codex
{
	/// <summary>The button a dialog made by ObservableDialog reports.</summary>
	public enum DialogButton
	{
		BUTTON_L,
		BUTTON_R,
		/// <summary>The single centre button.</summary>
		OK,
		/// <summary>The close (x) button.</summary>
		NegativeButton,
		/// <summary>The back key.</summary>
		BUTTON_BACK,
	}
}
