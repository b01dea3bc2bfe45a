namespace CONSTPARAM.Backup
{
	/// <summary>Where the backup screen was opened from (TemporarilySaved.transitionBackUpPage).</summary>
	public enum pageType
	{
		None = 0,
		AppStart = 1,
	}
}
