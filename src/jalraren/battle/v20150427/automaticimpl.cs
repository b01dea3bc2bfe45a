/*
 * Chooses an action for the current player's guardian in automatic battle: an ability id plus an
 * enemy index and a friend index. autoPlayAlgorithm walks a priority chain set by the guardian's
 * ai_mode. It calls the ability_type_* selectors for revive, heal, attack, debuff and buff in
 * turn, and stops at the first one that yields a non-zero ability. Each selector gets candidates
 * from get_ability_list, expands them to one candidate per possible target, and then either
 * simulates the outcome with trydamage or tryheal and sorts, or picks one at random. Anything
 * still unset at the end falls back to the normal attack and the lowest-HP enemy and friend, and
 * build_ai_info packs the result for the turn log.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace jalraren.battle.v20150427
{
	// 戦闘自動主力。
	public static class automaticimpl
	{
		/// <summary>
		/// One shared generator for findinfect, ability_type_buff and ability_type_debuff. Ordering
		/// by _Rand.Next() gives each candidate a random key, so First() returns a randomly chosen
		/// element.
		/// </summary>
		static System.Random _Rand = new System.Random ();
		/// <summary>
		/// Simulates the listed abilities against target without changing any guardian, and reports
		/// total damage and how many targets would fall. Only rows of type 0 or 7 count, and every
		/// other row is skipped. The attack value d is set up once per ability row and reused for
		/// each enemy, with only the effect value changed per enemy. Example: with a base dmg of
		/// 100 and a matching killer race, Floor(150.0) gives 150; against 120 hp that is clamped
		/// to 120, and defeat_num goes up by 1.
		/// </summary>
		public static void trydamage( this IAnyGuardian from , out int defeat_num , out int damage , AnyTeam target , int pos , Datapool.Staticdata.Ability[] sdata )
		{
			defeat_num = 0 ;
			damage = 0 ;
			foreach( var a in sdata ){
				if( a.type != 0 && a.type != 7 ){
					continue ;
				}
				// magic == 1 selects the magical attack stats; any other value uses physical.
				var d = (a.magic==1) ? from.getMagicalAttack() : from.getPhysicalAttack() ;
				d.ab_critical_rate = a.critical_rate ;
				d.ab_guard_rate = a.guard_rate ;
				d.elem = a.element ;
				foreach( var e in PP_targettingmisc.PP_enumerateEnemyGuardiansBy(target,a.target,pos) ){
					var dmg = 0 ;
					var c = false ;
					var k = false ;
					// The effect value is indexed by the enemy's sw, so one ability can hit
					// different enemies for different strengths.
					d.ab_effect_value = a.effect[e.sw] ;
					damagemisc.calculateDamage( d , e.gd.getAnyTarget( a.magic ) , out dmg , 0 , out c , out k );
					var race = abilitymisc.race_as( e.gd );
					if( a.killer2race != 0 && a.killer2race == race )
					{
						// Killer bonus applies only when killer2race is non-zero and equals the
						// target's race, and the result is floored back to int.
						dmg = (int)System.Math.Floor( dmg * 1.5f );
					}
					if( dmg >= e.gd.hp )
					{
						// Damage is clamped to the target's remaining hp, so overkill does not
						// inflate the total used to rank candidates.
						dmg = e.gd.hp ;
						defeat_num ++ ;
					}
					damage += dmg ;
				}
			}
		}
		/// <summary>
		/// Simulates type 1 (heal) rows on the friend targets picked by pos and the caster's order,
		/// and sums the healing that would land. The effect is a percentage of each target's maxhp,
		/// truncated toward zero and capped at the hp it is missing. Example: maxhp 250 and effect
		/// 30 give 75.0, so 75; at hp 200 the margin is 50, so 50 is added.
		/// </summary>
		public static void tryheal( this IAnyGuardian from , out int val , AnyTeam target , int pos , Datapool.Staticdata.Ability[] sdata )
		{
			val = 0 ;
			foreach( var a in sdata ){
				if( a.type != 1 ){
					continue ;
				}
				var iter = PP_targettingmisc.PP_enumerateFriendGuardiansBy(target,a.target,pos,from.order);
				foreach( var it in iter ){
					var v = it.maxhp * a.effect[it.sw] / 100.0 ;
					// Fixed multiplier of 1, so v stays maxhp * effect / 100.
					var heals = 1 ;
					v *= heals ;
					var val2 = (int)v ;
					var margin = it.maxhp - it.hp ;
					// 最大hp以下に回復させる。
					if( val2 > margin ){
						val2 = margin ;
					}
					val += val2 ;
				}
			}
		}
		/// <summary>
		/// Returns the dead guardian with the highest level, or null when none is dead; equal
		/// levels keep enumeration order because OrderByDescending is stable.
		/// </summary>
		public static IAnyGuardian finddefeated( this AnyTeam self )
		{
			return self.enumAllGuardians().Where( o=>o.is_dead() ).OrderByDescending(o=>o.level).DefaultIfEmpty(null).First();
		}
		
		/// <summary>
		/// Returns the live guardian with the lowest hp ratio among those at or below
		/// maxhp*numerator/denominator, or null. The threshold uses integer division: maxhp 300
		/// with 1/3 gives 100, so hp 100 qualifies. The ratio is scaled by 10000, so hp 100 sorts
		/// as 3333. The default 1/1 admits any live guardian.
		/// </summary>
		public static IAnyGuardian findlowhp( this AnyTeam self , int numerator = 1 , int denominator = 1 )
		{
			return self.enumAllGuardians().Where(o=>o.is_live()&&o.hp<=(o.maxhp*numerator/denominator)).OrderBy(o=>(o.hp*10000/o.maxhp)).DefaultIfEmpty(null).First();
		}
		/// <summary>
		/// True when no live guardian is strictly below maxhp*numerator/denominator. With 8/10 and
		/// maxhp 250 the bar is 200, so hp 199 makes it false. With the default 1/1 it is true only
		/// when every live guardian is at full hp.
		/// </summary>
		public static bool is_highhp_all( this AnyTeam self , int numerator = 1 , int denominator = 1 )
		{
			var found = self.enumAllGuardians().Where(o=>o.is_live()&&(o.hp<(o.maxhp*numerator/denominator))).DefaultIfEmpty(null).First();
			if( found != null ){
				return false;
			}
			return true ;
		}
		public static IAnyGuardian findinfect( this AnyTeam self )
		{
			// Picks a random guardian that has hp 0 and at least one infect entry, or null.
			return self.enumAllGuardians().Where(o=>o.hp==0&&o.infect.Count > 0).OrderBy(o=>_Rand.Next()).DefaultIfEmpty(null).First();
		}
		
		/// <summary>
		/// Maps the null that the finders return, or a failed "as" cast, to -1, which is the
		/// sentinel that callers test against.
		/// </summary>
		public static int guardian_index( this IAnyGuardian guardian )
		{
			if( guardian == null )
			{
				return -1;
			}
			return guardian.order ;
		}
		/// <summary>
		/// Linear scan; true as soon as any effect carries the given ability id.
		/// </summary>
		public static bool liveeffect_contains( this List<liveEffects> list , int ability_id )
		{
			foreach( var o in list )
			{
				if( o.ability == ability_id ){
					return true ;
				}
			}
			return false ;
		}

		/// <summary>
		/// One candidate action. The selectors clone it per target, then fill in the simulated
		/// total and defeat_num and the chosen index before sorting.
		/// </summary>
		public class CompAbility
		{
			public CompAbility(){
				ability_id=0;
				consume_mp=0;
				is_special=0;
				defeat_num=0;
				total=0;
				// -1 means no target chosen, matching the sentinel from guardian_index.
				enemy_index=-1;
				friend_index=-1;
				this.sd = null;
			}

			public int ability_id { get; set; }
			public int consume_mp { get; set; }
			public int is_special { get; set; }
			public int defeat_num { get; set; }
			public int total { get; set; }
			public int enemy_index { get; set; }
			public int friend_index { get; set; }
			public Datapool.Staticdata.Ability[] sd { get; set; }
			/// <summary>
			/// MemberwiseClone is shallow, so clones share the same sd array; only the index and
			/// result fields differ between them.
			/// </summary>
			public object Clone()
			{
				return this.MemberwiseClone();
			}
			public void DebugLog()
			{
			}
		}
		
		/// <summary>
		/// Builds one candidate per usable ability row held by the guardian. A row is dropped if it
		/// is special while sp is below maxsp, if it is passive, or if its series is 0 or 1. It is
		/// also dropped if its type or proc is not in a non-empty filter list (an empty list
		/// accepts any), or if it costs more than consume_mp. Type 7 keeps only its first row.
		/// Revive-type procs (type 3 or 12 with proc 70, 50, 100 or 30) pass only when is_revive is
		/// set.
		/// </summary>
		public static List<CompAbility> get_ability_list( this IAnyGuardian guardian , List<int> type_list , List<int> proc_list , int consume_mp , bool is_revive = false )
		{
			var l = new List<CompAbility>();

			var no_check_proc = new List<int> { 0,1 };
			var no_check_proc_revive = new List<int> { 70,50,100,30 };
			for( var i = 0 ; i < guardian.ability_has.Count ; i++ )
			{
				var abi = guardian.ability_has[i];
				var data = DatapoolFinder.findbySeries( DATAPOOL.ROOT.Ability , abi );
				if( data.Length==0 )
				{
					continue ;
				}
				// The MP check uses the first row's cost for every row of the series, while each
				// candidate records its own row's consume_mp.
				var consume_mp2 = data[0].consume_mp ;
				for( var j = 0 ; j < data.Length ; j ++ )
				{
					var a = data[j];
					// SPが足りなければ選択しない
					if( a.is_special != 0 && guardian.sp<guardian.maxsp )
					{
						continue ;
					}
					// パッシブスキルは選択しない
					if( a.is_passive != 0 )
					{
						continue ;
					}
					// 除外リストに含まれていれば、選択しない
					if( no_check_proc.Contains(a.series) )
					{
						continue;
					}
					// 選択リストに含まれていなければ選択しない
					if( type_list.Count>0 && !type_list.Contains( a.type ) )
					{
						continue ;
					}
					if( proc_list.Count>0 && !proc_list.Contains( a.proc ) )
					{
						continue ;
					}
					// MPが足りなければ選択しない
					if( consume_mp2 > consume_mp )
					{
						continue ;
					}
					var hits = null as Datapool.Staticdata.Ability[] ;
					if( a.type == 7 && j != 0 ){
						continue ;
					}
					// Each candidate simulates exactly one row, which is why the selectors read
					// sd[0].
					hits = new Datapool.Staticdata.Ability[]{ a };
					if( !is_revive && ( a.type == 3 || a.type == 12 ) && no_check_proc_revive.Contains(a.proc) )
					{
						continue ;
					}
					l.Add( new CompAbility{
						ability_id = a.series,
						consume_mp = a.consume_mp,
						is_special = a.is_special,
						sd = hits,
					} );
				}
			}


			return l ;
		}
		// 一番効率のいい通常攻撃の取得。
		public static int get_ability_normal_attack( this IAnyGuardian guardian )
		{
			var use_ability = 0 ;
			for( var i = 0 ; i < guardian.ability_has.Count ; i++ )
			{
				var abi = guardian.ability_has[i];
				if( abi <= 0 ){
					continue ;
				}
				if( use_ability <= 0 ){
					use_ability = abi ;
				}
				if( abi < use_ability ){
					use_ability = abi ;
				}
			}
			if( use_ability <= 0 ){
				use_ability = 1 ;
			}
			return use_ability ;
		}
		/// <summary>
		/// Returns the series of the first held ability whose first row is type 3 with proc 70, or
		/// 0. This reads the data directly, because get_ability_list filters proc 70 out when
		/// is_revive is not set.
		/// </summary>
		public static int get_ability_charge( this IAnyGuardian guardian )
		{
			for( var i = 0 ; i < guardian.ability_has.Count ; i++ )
			{
				var abi = guardian.ability_has[i];
				var data = DatapoolFinder.findbySeries( DATAPOOL.ROOT.Ability , abi );
				if( data.Length==0 )
				{
					continue ;
				}
				var a = data[0];
				if( a.type == 3 && a.proc == 70 )
				{
					return a.series ;
				}
			}
			return 0 ;
		}

		/// <summary>
		/// Targets the highest-level defeated player and looks for a type 12, proc 50 ability
		/// affordable with mp minus mp_save. friend_index is set before the ability search, so it
		/// can hold the defeated guardian's index even when use_ability comes back 0. Non-special
		/// abilities are preferred, then the cheapest.
		/// </summary>
		public static void ability_type_revive( this ROOT gamedata , out int use_ability , out int friend_index , int player_index , int mp_save = 0 )
		{
			use_ability = 0 ;
			friend_index = -1 ;
			var type_list = new List<int> { 12 };
			var proc_list = new List<int> { 50 };
			
			// With no one defeated, g is null and guardian_index gives -1, which ends the search
			// early.
			var g = gamedata.player.finddefeated() as PlayerGuardian;
			friend_index = g.guardian_index();
			if( friend_index < 0 )
			{
				return ;
			}
			var me_data = gamedata.player[ player_index ];
			var use_mp = me_data.mp - mp_save ;
			var cand_anti = me_data.get_ability_list( type_list , proc_list , use_mp , is_revive:true );
			if( cand_anti.Count == 0 )
			{
				return ;
			}
			var select = cand_anti.OrderBy(o=>o.is_special).ThenBy(o=>o.consume_mp).DefaultIfEmpty(null).First();
			if( select == null )
			{
				return ;
			}
			use_ability = select.ability_id ;
		}
		/// <summary>
		/// Picks a heal ability and target by simulating every candidate with tryheal. The sort
		/// puts non-special first, then the largest heal, then the lowest cost. Both outputs are
		/// reset to 0 and -1 first, so a failed call clears a friend_index the caller had set.
		/// </summary>
		public static void ability_type_heal( this ROOT gamedata , out int use_ability , out int friend_index , int player_index , int mp_save = 0 )
		{
			use_ability = 0 ;
			friend_index = -1 ;
			
			var type_list = new List<int> { 1 };
			var proc_list = new List<int>();
			
			var me_data = gamedata.player[ player_index ];
			// mp_save reserves MP: with mp 9 and mp_save 5, only abilities costing 4 or less
			// survive.
			var use_mp = me_data.mp - mp_save ;
			var cand_anti = me_data.get_ability_list( type_list , proc_list , use_mp );
			if( cand_anti.Count == 0 )
			{
				return ;
			}
			
			var all_players = new List<int>();
			foreach( var a in PP_targettingmisc.TE_all_eq( gamedata.player ) )
			{
				all_players.Add( a.order );
			}
			
			var cand_anti2 = new List<CompAbility>();
			foreach( var abi in cand_anti )
			{
				var sd = abi.sd[0];
				// Target 0 heals the caster, target 1 is tried on each player from TE_all_eq, and
				// target 2 is pinned to index 0. Rows with other target codes produce no
				// candidate.
				if( sd.target == 0 ){
					var o = abi.Clone() as CompAbility ;
					o.friend_index = player_index ;
					cand_anti2.Add( o );
				}
				if( sd.target == 1 ){
					foreach( var fi in all_players ){
						var o = abi.Clone() as CompAbility ;
						o.friend_index = fi ;
						cand_anti2.Add( o );
					}
				}
				if( sd.target == 2 ){
					var o = abi.Clone() as CompAbility ;
					o.friend_index = 0 ;
					cand_anti2.Add( o );
				}
			}
			
			cand_anti = cand_anti2 ;
			
			// 片っ端からシミュレートして、回復量の多いものから選択する。
			foreach( var c1 in cand_anti )
			{
				var val = 0 ;
				me_data.tryheal( out val , gamedata.player , c1.friend_index , c1.sd );
				c1.total = val ;
			}
			// 回復量以外では、攻撃と同じ優先順位にするため、
			// このあと、さらにアルゴリズムをかける。
			{
				// Stable LINQ ordering: is_special ascending puts 0 first, and ties after cost
				// keep candidate order.
				var select = cand_anti.OrderBy(o=>o.is_special).ThenByDescending(o=>o.total).ThenBy(o=>o.consume_mp).DefaultIfEmpty(null).First();
				if( select == null )
				{
					return ;
				}
				use_ability = select.ability_id ;
				friend_index = select.friend_index ;
			}
		}
		
		/// <summary>
		/// Picks an attack ability and enemy by simulating every candidate with trydamage. mp_save
		/// limits spendable MP as in the heal selector. is_defeat keeps only candidates that would
		/// defeat at least one enemy, and is_saving ranks cost ahead of damage. Both outputs are
		/// reset at entry, so a failed call leaves enemy_index at -1.
		/// </summary>
		public static void ability_type_attack( this ROOT gamedata , out int use_ability , out int enemy_index , int player_index , int mp_save = 0 , bool is_defeat = false , bool is_saving = false )
		{
			use_ability = 0 ;
			enemy_index = -1 ;
			
			var type_list = new List<int>{ 0 , 7 };
			var proc_list = new List<int>();
			
			var me_data = gamedata.player[ player_index ];
			var use_mp = me_data.mp - mp_save ;
			var cand_anti = me_data.get_ability_list( type_list , proc_list , use_mp );
			if( cand_anti.Count == 0 )
			{
				return ;
			}
			
			var all_guardians = new List<int>();
			foreach( var a in PP_targettingmisc.TE_all_eq( gamedata.enemy ) )
			{
				all_guardians.Add( a.order );
			}

			var cand_anti2 = new List<CompAbility>();
			foreach( var abi in cand_anti )
			{
				// Target 11 is simulated against each enemy from TE_all_eq; every other target
				// code is tried once, centred on the first listed enemy.
				if( abi.sd[0].target == 11 ){
					foreach( var fi in all_guardians ){
						var o = abi.Clone() as CompAbility ;
						o.enemy_index = fi ;
						cand_anti2.Add( o );
					}
				}else{
					var o = abi.Clone() as CompAbility ;
					o.enemy_index = all_guardians[0] ;
					cand_anti2.Add( o );
				}
			}
			
			cand_anti = cand_anti2 ;
			
			//片っ端からシミュレートして、与ダメージ数、討伐数の多いものから選択する。
			foreach( var c1 in cand_anti )
			{
				var dc = 0 ;
				var val = 0 ;
				me_data.trydamage( out dc , out val , gamedata.enemy , c1.enemy_index , c1.sd );
				c1.defeat_num = dc ;
				c1.total = val ;
			}
			var select = null as CompAbility ;
			if( is_defeat )
			{
				// 副属性・与ダメージより討伐数重視の出力向けのアルゴリズム。
				select = cand_anti.Where(o=>o.defeat_num>=1).OrderBy(o=>o.is_special).ThenByDescending(o=>o.defeat_num).ThenBy(o=>o.consume_mp).DefaultIfEmpty(null).First();
				if( select == null )
				{
					return ;
				}
			}
			else if( is_saving )
			{
				// MPを温存したい時のアルゴリズム。
				select = cand_anti
					.OrderBy(o=>o.is_special)
					.ThenBy(o=>o.consume_mp)
					.ThenByDescending(o=>o.total)
					.DefaultIfEmpty(null).First();
				if( select == null )
				{
					return ;
				}
			}else{
				// 討伐数(と副属性・与ダメージ)が同じなら、与ダメージ数重視の出力向けのアルゴリズム。
				select = cand_anti
					.OrderBy(o=>o.is_special)
					.ThenByDescending(o=>o.total)
					.DefaultIfEmpty(null).First();
				if( select == null )
				{
					return ;
				}
			}
			use_ability = select.ability_id ;
			enemy_index = select.enemy_index ;
		}

		/// <summary>
		/// True when applying sd would add nothing. For type 2 that means the buff id is already
		/// active; for type 3 it means the proc is already a reinforce key. A type 3 with proc 51
		/// also counts as applied when the guardian has no infect entries.
		/// </summary>
		public static bool is_already_buff( this IAnyGuardian guardian , Datapool.Staticdata.Ability sd )
		{
			if( sd.type == 2 )
			{
				if( guardian.buff.liveeffect_contains( sd.ID )){
					return true ;
				}
			}
			if( sd.type == 3 )
			{
				if( guardian.reinforce.ContainsKey( sd.proc )){
					return true ;
				}
			}
			if( sd.type == 3 )
			{
				if( sd.proc == 51 && guardian.infect.Count == 0 )
				{
					return true;
				}
			}
			return false ;
		}
		/// <summary>
		/// True when the type 4 debuff id is already on the guardian or the type 5 proc is already
		/// an infect key.
		/// </summary>
		public static bool is_already_debuff( this IAnyGuardian guardian , Datapool.Staticdata.Ability sd )
		{
			if( sd.type == 4 )
			{
				if( guardian.debuff.liveeffect_contains( sd.ID )){
					return true ;
				}
			}
			if( sd.type == 5 )
			{
				if( guardian.infect.ContainsKey( sd.proc )){
					return true ;
				}
			}
			return false ;
		}
		
		/// <summary>
		/// Chooses a type 2 or 3 ability and friend at random among the non-special candidates,
		/// skipping any target that already has that effect. Target codes 0, 1 and 2 expand as in
		/// the heal selector, except that target 2 uses the first player from TE_all_eq. Special
		/// buffs are never returned.
		/// </summary>
		public static void ability_type_buff( this ROOT gamedata , out int use_ability , out int friend_index , int player_index , int mp_save = 0 )
		{
			use_ability = 0 ;
			friend_index = -1 ;

			var type_list = new List<int>{ 2 , 3 };
			var proc_list = new List<int>();

			var me_data = gamedata.player[ player_index ];
			var use_mp = me_data.mp - mp_save ;
			var cand_anti = me_data.get_ability_list( type_list , proc_list , use_mp );
			if( cand_anti.Count == 0 )
			{
				return ;
			}
			
			var all_players = new List<int>();
			foreach( var a in PP_targettingmisc.TE_all_eq( gamedata.player ) )
			{
				all_players.Add( a.order );
			}
			if( all_players.Count == 0 ){
				return ;
			}
			var cand_anti2 = new List<CompAbility>();
			foreach( var abi in cand_anti )
			{
				var sd = abi.sd[0];
				if( sd.target == 0 ){
					var d = gamedata.player[player_index];
					if( d.is_already_buff( sd ) ){
						continue ;
					}
					var o = abi.Clone() as CompAbility ;
					o.friend_index = player_index ;
					cand_anti2.Add( o );
				}
				if( sd.target == 1 ){
					foreach( var fi in all_players ){
						var d = gamedata.player[fi];
						if( d.is_already_buff( sd ) ){
							continue ;
						}
						var o = abi.Clone() as CompAbility ;
						o.friend_index = fi ;
						cand_anti2.Add( o );
					}
				}
				if( sd.target == 2 ){
					var fi = all_players[0] ;
					var d = gamedata.player[fi];
					if( d.is_already_buff( sd ) ){
						continue ;
					}
					var o = abi.Clone() as CompAbility ;
					o.friend_index = fi ;
					cand_anti2.Add( o );
				}
			}
			
			cand_anti = cand_anti2 ;
			
			if( cand_anti.Count == 0 )
			{
				return ;
			}
			var cand_anti3 = cand_anti.Where(o=>o.is_special==0).OrderBy(o=>_Rand.Next()).DefaultIfEmpty(null).First();
			if( cand_anti3 == null )
			{
				return ;
			}
			use_ability = cand_anti3.ability_id ;
			friend_index = cand_anti3.friend_index ;
			return ;
		}
		/// <summary>
		/// Chooses a type 4 or 5 ability and enemy at random among the non-special candidates,
		/// skipping enemies that already carry the effect. Target 11 expands to each enemy from
		/// TE_all_eq and target 12 to the first one only.
		/// </summary>
		public static void ability_type_debuff( this ROOT gamedata , out int use_ability , out int enemy_index , int player_index , int mp_save = 0 )
		{
			use_ability = 0 ;
			enemy_index = -1 ;

			var type_list = new List<int> { 4 , 5 };
			var proc_list = new List<int>();

			var me_data = gamedata.player[ player_index ];
			var use_mp = me_data.mp - mp_save ;
			var cand_anti = me_data.get_ability_list( type_list , proc_list , use_mp );
			if( cand_anti.Count == 0 )
			{
				return ;
			}
			
			var all_guardians = new List<int>();
			foreach( var a in PP_targettingmisc.TE_all_eq( gamedata.enemy ) )
			{
				all_guardians.Add( a.order );
			}
			if( all_guardians.Count == 0 ){
				return ;
			}
			var cand_anti2 = new List<CompAbility>();
			foreach( var abi in cand_anti )
			{
				var sd = abi.sd[0];
				if( sd.target == 11 ){
					foreach( var fi in all_guardians ){
						var d = gamedata.enemy[fi];
						if( d.is_already_debuff( sd ) ){
							continue ;
						}
						var o = abi.Clone() as CompAbility ;
						o.enemy_index = fi ;
						cand_anti2.Add( o );
					}
				}
				if( sd.target == 12 ){
					var fi = all_guardians[0] ;
					var d = gamedata.enemy[fi];
					if( d.is_already_debuff( sd ) ){
						continue ;
					}
					var o = abi.Clone() as CompAbility ;
					o.enemy_index = fi ;
					cand_anti2.Add( o );
				}
			}
			
			cand_anti = cand_anti2 ;
			
			if( cand_anti.Count == 0 )
			{
				return ;
			}
			var cand_anti3 = cand_anti.Where(o=>o.is_special==0).OrderBy(o=>_Rand.Next()).DefaultIfEmpty(null).First();
			if( cand_anti3 == null )
			{
				return ;
			}
			use_ability = cand_anti3.ability_id ;
			enemy_index = cand_anti3.enemy_index ;
			return ;
		}



		// 戦闘自動アルゴリズム本体。
		public static void autoPlayAlgorithm( this ROOT gamedata , out int use_ability , out int enemy_index , out int friend_index )
		{
			use_ability = 0 ;
			enemy_index = -1 ;
			friend_index = -1 ;
			
			var player_index = gamedata.currentplayer ;
			var me = gamedata.player[player_index];

			var ai_mode = me.ai_mode ;

			var friend = null as PlayerGuardian ;
			// findlowhp with its 1/1 default returns any live enemy; null here means no live enemy
			// remains.
			var enemy = gamedata.enemy.findlowhp() as EnemyGuardian;

			enemy_index = enemy.guardian_index();
			if( enemy_index < 0 )
			{
				enemy_index = 0 ;
				if( friend_index < 0 ){
					friend = gamedata.player.findlowhp() as PlayerGuardian ;
					friend_index = friend.guardian_index();
					if( friend_index < 0 ){
						friend_index = 0 ;
					}
				}
				// Returns early with use_ability still 0, because the normal-attack fallback below
				// is never reached.
				return ;
			}
			switch( ai_mode ){
			case 0:
				// Mode 0 selects nothing, so the normal attack and fallback targets are used.
				break ;
			case 1:{	// バランス重視
				gamedata.ability_type_revive( out use_ability , out friend_index , player_index );
				if( use_ability != 0 ){
					break ;
				}
				// The 1/3 hp check only decides whether to try healing; ability_type_heal then
				// picks its own target by simulation and overwrites friend_index.
				friend = gamedata.player.findlowhp(1,3) as PlayerGuardian;
				friend_index = friend.guardian_index();
				if( friend_index >= 0 )
				{
					gamedata.ability_type_heal( out use_ability , out friend_index , player_index );
					if( use_ability != 0 ){
						break ;
					}
				}
				gamedata.ability_type_attack( out use_ability , out enemy_index , player_index , is_defeat:true );
				if( use_ability != 0 ){
					break ;
				}
				if( gamedata.player[player_index].mp >= 4 )
				{
					gamedata.ability_type_attack( out use_ability , out enemy_index , player_index );
					if( use_ability != 0 ){
						break ;
					}
				}
				break ;}
			case 2:{	// 攻撃重視
				gamedata.ability_type_revive( out use_ability , out friend_index , player_index );
				if( use_ability != 0 ){
					break ;
				}
				friend = gamedata.player.findlowhp(2,3) as PlayerGuardian;
				friend_index = friend.guardian_index();
				if( friend_index >= 0 )
				{
					gamedata.ability_type_heal( out use_ability , out friend_index , player_index );
					if( use_ability != 0 ){
						break ;
					}
				}
				if( gamedata.player[player_index].mp >= 7 )
				{
					gamedata.ability_type_attack( out use_ability , out enemy_index , player_index , is_defeat:true );
					if( use_ability != 0 ){
						break ;
					}
				}
				if( gamedata.player[player_index].mp >= 8 )
				{
					// When every live player is at or above 80% hp, this branch buffs, debuffs and
					// attacks. The debuff and buff steps run only if someone is below full hp.
					// Otherwise it heals, first keeping 5 MP in reserve and then without a
					// reserve.
					if( gamedata.player.is_highhp_all(8,10) ){
						if( !gamedata.player.is_highhp_all() ){
							gamedata.ability_type_debuff( out use_ability , out enemy_index , player_index );
							if( use_ability != 0 ){
								break ;
							}
							gamedata.ability_type_buff( out use_ability , out friend_index , player_index );
							if( use_ability != 0 ){
								break ;
							}
						}
						gamedata.ability_type_attack( out use_ability , out enemy_index , player_index , mp_save:5 );
						if( use_ability != 0 ){
							break ;
						}
						// The last attempt in this chain; its result is taken as is and the branch
						// falls through to break.
						gamedata.ability_type_attack( out use_ability , out enemy_index , player_index );
					}else{
						gamedata.ability_type_heal( out use_ability , out friend_index , player_index , mp_save:5 );
						if( use_ability != 0 ){
							break ;
						}
						gamedata.ability_type_heal( out use_ability , out friend_index , player_index );
					}
				}else{
					if( gamedata.player[player_index].mp >= 6 )
					{
						gamedata.ability_type_debuff( out use_ability , out enemy_index , player_index );
						if( use_ability != 0 ){
							break ;
						}
						gamedata.ability_type_buff( out use_ability , out friend_index , player_index );
						if( use_ability != 0 ){
							break ;
						}
					}
					// Below 8 MP, the charge ability is used, targeting the caster, after any
					// debuff or buff has been tried.
					use_ability = gamedata.player[player_index].get_ability_charge();
					if( use_ability != 0 )
					{
						friend_index = player_index ;
					}
				}
				break ;}
			case 3:{	// 状態重視
				gamedata.ability_type_revive( out use_ability , out friend_index , player_index );
				if( use_ability != 0 ){
					break ;
				}
				friend = gamedata.player.findlowhp(1,5) as PlayerGuardian;
				friend_index = friend.guardian_index();
				if( friend_index >= 0 )
				{
					gamedata.ability_type_heal( out use_ability , out friend_index , player_index );
					if( use_ability != 0 ){
						break ;
					}
				}
				// mp_save 3 keeps 3 MP back even for an attack that would defeat an enemy.
				gamedata.ability_type_attack( out use_ability , out enemy_index , player_index , mp_save:3 , is_defeat:true );
				if( use_ability != 0 ){
					break ;
				}
				if( gamedata.player[player_index].mp >= 7 )
				{
					if( gamedata.player.is_highhp_all(8,10) ){
						gamedata.ability_type_debuff( out use_ability , out enemy_index , player_index );
						if( use_ability != 0 ){
							break ;
						}
						gamedata.ability_type_buff( out use_ability , out friend_index , player_index );
						if( use_ability != 0 ){
							break ;
						}
					}
					gamedata.ability_type_attack( out use_ability , out enemy_index , player_index , mp_save:5 );
					if( use_ability != 0 ){
						break ;
					}
					// is_saving ranks cheaper abilities ahead of higher damage.
					gamedata.ability_type_attack( out use_ability , out enemy_index , player_index , is_saving:true );
					if( use_ability != 0 ){
						break ;
					}
				}
				use_ability = gamedata.player[player_index].get_ability_charge();
				if( use_ability != 0 )
				{
					friend_index = player_index ;
				}
				break ;}
			case 4:{	// 特技重視
				gamedata.ability_type_revive( out use_ability , out friend_index , player_index );
				if( use_ability != 0 ){
					break ;
				}
				friend = gamedata.player.findlowhp(1,2) as PlayerGuardian;
				friend_index = friend.guardian_index();
				if( friend_index >= 0 )
				{
					gamedata.ability_type_heal( out use_ability , out friend_index , player_index );
					if( use_ability != 0 ){
						break ;
					}
				}
				gamedata.ability_type_attack( out use_ability , out enemy_index , player_index , is_defeat:true );
				if( use_ability != 0 ){
					break ;
				}
				if( gamedata.player[player_index].mp >= 5 )
				{
					// With 5 or more MP, an attack keeping 3 MP in reserve is tried first when
					// some player is below 80% hp. Debuff and buff follow, and then the same
					// attack again.
					if( !gamedata.player.is_highhp_all( 8 , 10 ) ){
						gamedata.ability_type_attack( out use_ability , out enemy_index , player_index , mp_save:3 );
						if( use_ability != 0 ){
							break ;
						}
					}
					// 敵のステータスを落とす。
					gamedata.ability_type_debuff( out use_ability , out enemy_index , player_index );
					if( use_ability != 0 ){
						break ;
					}
					// 味方のステータスを上げる。
					gamedata.ability_type_buff( out use_ability , out friend_index , player_index );
					if( use_ability != 0 ){
						break ;
					}
					gamedata.ability_type_attack( out use_ability , out enemy_index , player_index , mp_save:3 );
					if( use_ability != 0 ){
						break ;
					}
				}
				use_ability = gamedata.player[player_index].get_ability_charge();
				if( use_ability != 0 )
				{
					friend_index = player_index ;
				}
				break ;}
			default:
				// Any ai_mode outside 0 to 4 throws, including one stored through update_mode.
				throw new Exception( "out of range. AI mode:" + ai_mode );
			}
			// 何も選択できない時は、通常攻撃
			if( use_ability <= 0 ){
				// Smallest positive held ability id, or 1.
				use_ability = gamedata.player[player_index].get_ability_normal_attack();
			}
			if( enemy_index < 0 ){
				enemy = gamedata.enemy.findlowhp() as EnemyGuardian;
				enemy_index = enemy.guardian_index();
				if( enemy_index < 0 ){
					enemy_index = 0 ;
				}
			}
			if( friend_index < 0 ){
				friend = gamedata.player.findlowhp() as PlayerGuardian ;
				friend_index = friend.guardian_index();
				if( friend_index < 0 ){
					friend_index = 0 ;
				}
			}
		}

		/// <summary>
		/// Packs the chosen action together with the current player's ai_mode and index into a log
		/// entry; the indices are stored as given.
		/// </summary>
		public static SingleTurnbattleLogs.GuardianAI build_ai_info( this ROOT gamedata , int use_ability , int enemy_index , int friend_index )
		{
			var aiInfo = new SingleTurnbattleLogs.GuardianAI();
			
			aiInfo.ability_id = use_ability ;
			aiInfo.enemy_index = enemy_index ;
			aiInfo.friend_index = friend_index ;
			
			aiInfo.ai_mode = gamedata.player[gamedata.currentplayer].ai_mode ;
			aiInfo.me = gamedata.currentplayer ;
			
			return aiInfo ;
		}
		
		/// <summary>
		/// Stores the mode read by the next autoPlayAlgorithm call for this player; values other
		/// than 0 to 4 make that call throw.
		/// </summary>
		public static void update_mode( this ROOT gamedata , int player_index , int mode )
		{
			gamedata.player[player_index].ai_mode = mode ;
		}
	}
}
