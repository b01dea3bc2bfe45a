using Datapool.Staticdata;

namespace Codex
{
	/// <summary>
	/// One quest icon the map shows: the errand it stands for, its progress and the icon sprite for
	/// that progress.
	/// </summary>
	public class OtukaiMapState
	{
		public Otukailist otukaidata;
		public QuestIconType icontype;
		public string spritename;

		public override string ToString()
		{
			return string.Format("[OtukaiMapState] otukai:{0}, icontype:{1}, spritename:{2}",
				otukaidata != null ? otukaidata.ID : 0, icontype, spritename);
		}
	}
}
