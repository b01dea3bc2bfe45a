/*
 * Pairs one static skill step with the player's progress record for its series. The player's rank
 * and skill points are copied at construction, and the display status is computed once from them.
 * Other code can overwrite `stepStatus` later, as `PlayerSkillStepView` does after learning.
 */
using UnityEngine;
using Datapool.Staticdata;

namespace Codex
{
	[System.Serializable]
	public class PlayerSkillStep
	{
		[SerializeField]
		private int step;
		
		private Playerskill sd;
		
		[SerializeField]
		private playerskill_step_t td;
		
		[SerializeField]
		private int rank;		//テスト用、ユーザーランク
		
		[SerializeField]
		private int point;		//テスト用、ユーザーポイント
		
		public PlayerSkillStepStatus stepStatus;	//表示状態

		public PlayerSkillStep (playerskill_step_t t, Playerskill s)
		{
			this.td = t;
			this.sd = s;
			// These are snapshots, so later changes to user data take effect only when a new
			// instance is built on the next table rebuild.
			this.rank = DATAPOOL.ROOT.userdata.rank;
			this.point = DATAPOOL.ROOT.userdata.skill_point;
			this.step = sd.step;

			// With no record the player is treated as being at step 0, so only step 1 can become
			// learnable.
			if (td == null) {
				td = new playerskill_step_t();
				td.sid = sd.series_id;
				td.step = 0;
			}
			// Example: a player at step 2 sees steps 1 and 2 as `LEARNED`. Step 3 is `CAN_LEARN`
			// only if both rank and points suffice. Step 4 is `CAN_NOT_LEARN`.
			if (this.td.step >= this.step) {
				//自身が解放済みの場合
				this.stepStatus = PlayerSkillStepStatus.LEARNED;
			} else if (this.td.step == this.step - 1 && this.IsRankOk () && this.IsSkillPointOk ()) {
				//解放可能
				this.stepStatus = PlayerSkillStepStatus.CAN_LEARN;
			} else {
				//解放不能
				this.stepStatus = PlayerSkillStepStatus.CAN_NOT_LEARN;
			}
		}

		public bool IsRankOk()
		{
			return Rank() <= this.rank;
		}
		
		public bool IsSkillPointOk()
		{
			return Point () <= this.point;
		}

		public int skillId()
		{
			return sd.ID;
		}

		public string Name()
		{
			return sd.name;
		}

		public int Rank()
		{
			return sd.need_rank;
		}

		public string EffectText()
		{
			return sd.text;
		}
		public int Point()
		{
			return sd.use_point;
		}

		public string DetailText()
		{
			return sd.text_detail;
		}

		public int Step()
		{
			return sd.step;
		}
	}
}
