namespace Codex
{
	/// <summary>
	/// The effect the map plays for an area whose visibility changed since the last visit.
	/// </summary>
	public enum AreaVisibleStateChangeEffectType
	{
		/// <summary>The area became fully visible: the camera moves to it and its icon is found.</summary>
		DiscoverAreaEffect,
	}
}
