namespace Codex
{
	/// <summary>
	/// How an area of a map shows: hidden, shown behind a mosaic, or fully shown. The value is
	/// kept in PlayerPrefs (AreaVisibleStateChecker) as its number, so the numbers must not change.
	/// </summary>
	public enum AreaVisibleState
	{
		InvisibleArea = 0,
		MosaicedVisibleArea = 1,
		VisibleArea = 2,
	}
}
