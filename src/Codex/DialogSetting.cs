namespace Codex
{
	/// <summary>Title sprite name and message a simple text dialog shows (its Argument).</summary>
	public class DialogSetting
	{
		public string title;
		public string message;

		public DialogSetting(string title, string message)
		{
			this.title = title;
			this.message = message;
		}
	}
}
