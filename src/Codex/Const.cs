namespace Codex
{
	/// <summary>
	/// Motion ids a guardian model plays outside an ability's own action_id.
	/// </summary>
	public static class Const
	{
		public enum ACTION_ID
		{
			DAMAGE = 2,
		}
	}
}
