/*
 * The player skill screen. It fetches the player's skill data if none is cached, loads the
 * "PlayerSkill" sprite sheet, binds the skill-point text and builds the table. The table view
 * calls back `SetSkillPoint` after each rebuild, so the point display follows every relearn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine.UI;
using CONSTPARAM;

namespace Codex
{
	/// <summary>
	/// プレイヤースキル画面
	/// </summary>
	public class PlayerSkillScreen : ScreenBase
	{
		public int leaningSkillId = 1; //プレイヤースキルリスト一番上の項目ID
		[SerializeField]
		private Text skillpointText; //スキルポイントのテキスト
		[SerializeField]
		private PlayerSkillTableView tableView;
		[SerializeField]
		private IntReactiveProperty skillPoint = new IntReactiveProperty();

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{

			if (DATAPOOL.ROOT.playerskill == null) {
				// This must finish before the table is built, because building rows reads
				// `DATAPOOL.ROOT.playerskill.step`.
				yield return ObservableJRpc.PlayerSkillEnumerate().StartAsCoroutine();
			}

			yield return SpriteLoader.LoadSpriteSheet("PlayerSkill", this).StartAsCoroutine();


			// ステータス初期化
			skillPoint.Select(sp => string.Format("{0}pt", sp))
					.SubscribeToText(skillpointText)
					.AddTo(this);


			// `psScreen` has to be assigned before `CreateTableData`, which calls
			// `psScreen.SetSkillPoint`.
			tableView.psScreen = this;
			tableView.CreateTableData ();
		}

		public void SetSkillPoint()
		{
			skillPoint.Value = DATAPOOL.ROOT.userdata.skill_point;
		}

		public void SetPlayerRank()
		{
			var rank = DATAPOOL.ROOT.userdata.rank;
		}

		protected override void InitializeScreen ()
		{
			base.InitializeScreen ();
		}

		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}
	}
}
