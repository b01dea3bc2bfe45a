namespace Codex
{
	/// <summary>
	/// The slot a deck guardian stands in on the home screen: the centre (leader) or one of the two
	/// sides. Rotating the deck moves each guardian to the next slot.
	/// </summary>
	public enum HOME_DECK_POSITION
	{
		LEADER,
		SUB,
		SUB2,
	}
}
