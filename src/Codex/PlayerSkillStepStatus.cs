namespace Codex
{
	/// <summary>
	/// A player skill step as the skill table shows it.
	/// </summary>
	public enum PlayerSkillStepStatus
	{
		/// <summary>The next step of its series, and rank and skill points suffice.</summary>
		CAN_LEARN,
		CAN_NOT_LEARN,
		LEARNED,
	}
}
