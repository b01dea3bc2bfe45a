/*
 * One otukai line in a quest list: a clear mark, a name, and for progress-type otukai a
 * "current/goal" count. The "/goal" part is drawn in smaller grey rich text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex.Quest
{
	public class QuestListOtukaiView : Object2D
	{
#pragma warning disable 0649
		[SerializeField] Image		clearMarkImage;
		[SerializeField] Text		otukaiNameText;
		[SerializeField] Text		otukaiProgressText;
#pragma warning restore 0649

		//==========================================================
		public void SetOtukaiInfo( QuestOtukaiInfo otukai )
		{
			clearMarkImage.enabled		= otukai.isClear;
			otukaiNameText.text			= otukai.sdata.name;
			if ( otukai.sdata.IsProgressOtukai() )
			{
				otukaiProgressText.text		= string.Format( "{0}<color=#A6A6A6FF><size=24>/{1}</size></color>", otukai.itemNumStr, otukai.itemNumMax );
			}
			else
			{
				otukaiProgressText.enabled = false;
			}
		}
		public void SetOtukaiSDInfo( Datapool.Staticdata.Otukailist otukai )
		{
			clearMarkImage.enabled = true;
			otukaiNameText.text = otukai.name;
			// Static entries show as cleared with goal over goal, so 5 shows 5/5, and a prog_goal
			// of 0 or less hides the count.
			if ( otukai.prog_goal > 0 )
			{
				otukaiProgressText.text = string.Format( "{0}<color=#A6A6A6FF><size=24>/{1}</size></color>", otukai.prog_goal, otukai.prog_goal );
			}
			else
			{
				otukaiProgressText.enabled = false;
			}
		}
	}
}
