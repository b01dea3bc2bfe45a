/*
 * Models an enemy unit in battle on top of OAnyGuardian. instantiate must run first, loading stats
 * from growth parameters and resist, element and anger settings from the static record. MP and SP
 * always read 99, and spending or recovering them does nothing. Each hit pushes the resulting HP
 * percent onto a newest-first history that healing clears. A hit to zero HP ends anger and the
 * routine, logging TRANQUILIZE if the enemy was angry.
 */
using System.Collections.Generic;
using System.Linq;

namespace jalraren.battle.v20150427 {
	public class enemymode {
		public int nextability { get; set; }
		public int routine_pos { get; set; }
		public int target { get; set; }
		public int as_angry { get; set; }
	}

	public class EnemyGuardian: OAnyGuardian {
		private int _beforehead = 0;

		public enemymode routine { get; set; }
		public int angry { get; set; }
		public int waitprogress { get; set; }
		public int angryrule { get; set; }

		/// <summary>
		/// from_SD.angry must be non-null. ability_has is copied into a new list, so later edits
		/// don't reach the growth source.
		/// </summary>
		public void instantiate (
			INurtureGuardianParams maybe_growth, Datapool.Staticdata.Enemy_guardian from_SD
			)
		{
			this.dead = 0;
			// growth main params
			this.data_id = maybe_growth.data_id;
			this.atk = maybe_growth.phyatk;
			this.def = maybe_growth.phydef;
			this.magatk = maybe_growth.magatk;
			this.magdef = maybe_growth.magdef;
			this.hp = maybe_growth.hp;
			this.rawmaxhp = maybe_growth.hp;
			// growth secondary params
			this.ability_has = maybe_growth.ability_has.ToList ();
			// from sd secondary
			this.owner = null;
			this.is_boss = -1;  // 無効状態で再定義されることを描写
			this.abnresist = from_SD.abnregist;

			this.angry = 0;
			this.angryrule = from_SD.angry.rule;
			routine = null;

			elem_pow = from_SD.atkmagnify;

			is_quest = null;

			this.l_ac = from_SD.angry.limit;
		}

		public override int is_boss
		{ get; set; }

		/// <summary>
		/// Logs ENEMY_WAITING with the old and new values only on a change to a value other than
		/// -1, but always stores the value. Example: from 0, setting 2 logs 0 to 2, while a later
		/// -1 logs nothing yet is still stored.
		/// </summary>
		public int mod_beforehead { set {
			if (value != _beforehead && value != -1) {
				var builder = __timeline.builder(
					(IAnyGuardian)this,
					CDXstorytype.ENEMY_WAITING,
					0,null,
					null
					,null
				);
				builder.data.opt = new JALRARENTimeLine.detail{ before=_beforehead, after=value };
				builder.Append();
			}
			beforehead = value;
		}}
		public int beforehead {
			get { return _beforehead; }
			set { _beforehead = value; }
		}

		public override int mp {
			get {
				return 99;
			}
			set {
			}
		}

		public override int sp {
			get {
				return 99;
			}
			set {
			}
		}

		public override void consume_mp (ref int need_mp)
		{
		}

		/// <summary>
		/// A rise in HP swaps in an empty list, so the next hit records only its own percent rather
		/// than reseeding the start.
		/// </summary>
		public override int hp { set {
			if (_hp != null && _hp < value) {
				_hp_percenthistory = new List<int>();
			}
			base.hp=value;
		}}

		public List<int> _hp_percenthistory { get; set; }

		public int l_ac { get; set; }

		/// <summary>
		/// The percent uses the incoming value before the base call: hp 800, maxhp 1000 and value
		/// 300 give 50, and a first hit leaves [50, 80]. maxhp must be nonzero.
		/// </summary>
		public override void damagetaking (ref int value, bool graceful = false)
		{
			var new_hp = (hp - value);
			var percent = (new_hp * 100) / maxhp;
			
			if (_hp_percenthistory == null)
			{
				_hp_percenthistory = new List<int>();
				_hp_percenthistory.Add((hp * 100) / maxhp);
			}
			_hp_percenthistory.Insert(0, percent);
			base.damagetaking(ref value, graceful);
			if (_hp <= 0)
			{
				if (angry!=0) {
					__timeline.builder((IAnyGuardian)this, CDXstorytype.TRANQUILIZE, 0,null,null,null).Append();
				}
				angry = 0;
				routine = null;
			}
		}

		public override void recoverMP ()
		{
		}

		public bool? is_quest { get; set; }
	}
}
