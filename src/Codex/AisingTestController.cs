using UnityEngine;

namespace Codex
{
	/// <summary>
	/// The aging (long-run) test of the debug menu: while on, the current screen is asked every
	/// Interval seconds to act on its own (ScreenBase.AisingAction), and battles play on auto.
	/// </summary>
	public class AisingTestController : SingletonBase<AisingTestController>
	{
		public float Interval = 5f;

		public bool IsAisingTest;

		public bool IsBattleAising
		{
			get { return IsAisingTest; }
		}

		private float elapsed;

		private void Update()
		{
			if (!IsAisingTest)
			{
				elapsed = 0f;
				return;
			}
			elapsed += Time.unscaledDeltaTime;
			if (elapsed < Interval)
			{
				return;
			}
			elapsed = 0f;
			var manager = ScreenManager.Instance;
			if (manager == null || manager.IsMoveScreenNow.Value || manager.CurrentScreen == null)
			{
				return;
			}
			manager.CurrentScreen.AisingAction();
		}
	}
}
