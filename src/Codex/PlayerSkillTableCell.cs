/*
 * One table row for a skill series. It shows the series name and hands each step to the matching
 * step view. On start it merges every step view's click flow and rebuilds the whole table whenever
 * any of them emits.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	using System.Collections;


	public class PlayerSkillTableCell : TableViewCell<PlayerSkillTableData>
	{

        [SerializeField]
	    private Text seriesNameText;

	    [SerializeField]
	    PlayerSkillStepView[] stepView;

		public override void UpdateContent (PlayerSkillTableData itemData)
		{
			base.UpdateContent (itemData);
			seriesNameText.text = itemData.name;
			// Step i goes to `stepView[i]`, so the array needs at least as many views as the
			// series has steps.
			foreach(var d in itemData.stepData.Indexed()){
				stepView [d.Index].SetPlayerSkillstep(d.Element);
			}
	    }
		protected override IEnumerator Start ()
		{
			// 解放時にテーブルビュー更新処理
			Observable
				.Merge (from g in this.stepView select g.OnClickStepView ())
				.Subscribe (_ => 
				{
					(this.tableView as PlayerSkillTableView).CreateTableData();
				})
			.AddTo (this);

			yield break;
		}
	}
}
