/*
 * An Inspector tool for starting a test battle. The stage and helper guardian IDs are reactive
 * properties whose changes refresh read-only labels from DATAPOOL. DoBattle requests a test stage
 * start and opens screen 10 with the reply. LoadEnemyData takes a snapshot of the running battle's
 * enemies for display.
 */
using UnityEngine;
using System.Linq;
using CONSTPARAM;
using UniRx;
using Datapool.Staticdata;

namespace Codex.Test {
	namespace Protocol {
		
		/// <summary>
		/// Display-only copy of one enemy, filled by LoadEnemyData.
		/// </summary>
		[System.Serializable]
		class TestEnemy{
			public string name;
			public int hp;
			public string[] abilityNames;
		}
		public class TestBattleStartProtocol : Object2D {
			#region SERIALIZABLE VARIABLES
			[TextArea(4,10)]
			public string protocol = "stageId:ステージID\n:助っ人ガーディアンID\nガーディアンレベル";
			public IntReactiveProperty stageId = new IntReactiveProperty(10101001);
			public IntReactiveProperty helperGuardianId = new IntReactiveProperty(100);
			public IntReactiveProperty helperGuardianLevel = new IntReactiveProperty(30);

			[SerializeField][ReadOnly]
			private string stageName;

			[ReadOnly][SerializeField]
			private string guardianName;

			[SerializeField][ReadOnly]
			private int guardianLevelMax;

			[Button("DoBattle","バトル開始")]
			public int doBattle;

			[ReadOnly][SerializeField]
			private string space;

			[ReadOnly][SerializeField]
			private string space1;

			[ReadOnly][SerializeField]
			private string space2;

			[SerializeField]
			private TestEnemy[] enemys = new TestEnemy[0];
			[Button("LoadEnemyData", "敵データロード")]
			public int loadEnemy;

			#endregion

			#region PUBLIC VARIABLES
			#endregion

			#region PRIVATE VARIABLES
			#endregion

			#region GETTERS/SETTERS
			#endregion

			#region UNITY CALLBACKS
			protected override void Awake()
			{
				// Values emitted before the stage list is loaded are dropped by Where and not
				// replayed, so the label stays stale until the ID changes again.
				this.stageId.Where(_ => DATAPOOL.ROOT.Stagelist != null)
					.Select(id => {
						Stagelist s = DatapoolFinderEx.findById<Stagelist,int>(DATAPOOL.ROOT.Stagelist, id);
						if (s == null) return string.Format("StageList見つからない id = {0}", id);
						Arealist a = s.AreaList();
						// A found stage and area yield the area name, a space, then the stage
						// name; a missing area still reports the stage's area_id.
						return (a != null) ? string.Format("{0} {1}", a.name, s.name) : string.Format("AreaList見つからない id = {0}, ステージ名 = {1}", s.area_id, s.name);
					})
					.Subscribe(s =>
					{
						this.stageName = s;
					});
				this.helperGuardianId.Where(_ => DATAPOOL.ROOT.Player_guardian != null)
					.Select(s=> DatapoolFinderEx.findById<Player_guardian, int>(DATAPOOL.ROOT.Player_guardian, s))
					.Subscribe(s =>
					{
						if(s != null) {
							this.guardianName = s.name;
							this.guardianLevelMax = s.levelcap;
						} else {
							this.guardianName = "Not Found";
							// An unknown guardian ID shows Not Found with a level cap of 0.
							this.guardianLevelMax = 0;
						}
					});
			}
			#endregion
			
			
			#region PUBLIC METHODS
			public void DoBattle()
			{
						ObservableJRpc.TestStageStart(stageId.Value, helperGuardianId.Value, helperGuardianLevel.Value)
								.SelectMany((data)=>ScreenManager.Instance.SetNextScreen(10,data)).Subscribe();
			}

			/// <summary>
			/// Leaves the previous enemy list unchanged when no battle is running; each enemy name
			/// and ability name gets its ID appended in parentheses, as in name (id).
			/// </summary>
			public void LoadEnemyData() {
				var battle = BattlePlayer.Instance;
				if(battle != null) {
					enemys = battle.battleData.EnemyGuardians.Select(e=> {
						TestEnemy t = new TestEnemy();
						t.name = e.name + " (" + e.id + ")";
						t.hp = e.hp;
						t.abilityNames = e.haveAbility.Select(a=> a.name + " (" + a.ID + ")").ToArray();
						return t;
		         	}).ToArray();
				}
			}
			#endregion

		}
	}
}
