/*
 * Shows one row of a help list and, when its button is clicked, asks the parent OtherHelpScreen to
 * open the dialog for that entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using Datapool.Staticdata;

namespace Codex
{
	public class HelpCell : MonoBehaviour
	{
		[SerializeField] private Button helpButton;
		[SerializeField] private Text helpTitle;

		OtherHelpScreen parentScreenData;
		int helpID;

		/// <summary>
		/// セルに表示する文言を設定
		/// </summary>
		/// <param name="title">文言</param>
		/// <param name="ID">ヘルプのテキスト情報のID</param>
		public void SetCellData(OtherHelpScreen parent, string title, int ID)
		{
			parentScreenData = parent;
			helpTitle.text = title;
			helpID = ID;

			// The handler reads helpID from the field when clicked, but title from this call; the
			// subscription ends with the cell's GameObject.
			helpButton.OnClickAsObservable().Subscribe(_ => {
				parentScreenData.ShowDialog(title, helpID); 
			})
				.AddTo(gameObject);
		}
	}
}
