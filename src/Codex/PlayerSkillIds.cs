namespace Codex
{
	/// <summary>Player skill series (CONSTPARAM.ENUM_playerskill) a feature unlocks with.</summary>
	public static class TransJob
	{
		public const int TJOB_BATTLER = (int)CONSTPARAM.ENUM_playerskill.AI_OPEN;
	}

	/// <summary>The step of the AI_OPEN series that unlocks each battle AI mode.</summary>
	public enum INDIVIDUAL_ID
	{
		TRANS_SKILL_AI_BALANCE = 1,
		TRANS_SKILL_AI_RECOVERY = 2,
		TRANS_SKILL_AI_SAVING = 3,
	}

	public static class GuardianAIActiveType
	{
		/// <summary>A guardian's battle AI mode (CONSTPARAM.ENUM_PlayerAi values).</summary>
		public enum History
		{
			Off = (int)CONSTPARAM.ENUM_PlayerAi.AI_MANUAL,
			Attack = (int)CONSTPARAM.ENUM_PlayerAi.AI_ATTACK,
			Recovery = (int)CONSTPARAM.ENUM_PlayerAi.AI_RECOVERY,
			Saving = (int)CONSTPARAM.ENUM_PlayerAi.AI_MP_SAVING,
			Balance = (int)CONSTPARAM.ENUM_PlayerAi.AI_BALANCE,
		}
	}
}
