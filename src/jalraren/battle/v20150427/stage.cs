/*
 * Looks up boss data for an area wave in the static data pool. Wave entries with t equal to 3 map
 * to enemy patterns, their waves are kept when per is positive or otk is non-zero, and each kept
 * wave maps to its group's guardians with zero IDs skipped. query_questboss uses these to report
 * whether any wave matches a quest ID and which boss enemy to use.
 */
namespace jalraren.battle.v20150427
{
	public static class stage
	{
		internal static System.Collections.Generic.IEnumerable<Datapool.Staticdata.Enemypattern> enum_boss_enemypattens( this Datapool.Staticdata.Areawave self )
		{
			return System.Linq.Enumerable.Select( System.Linq.Enumerable.Where( self.wv , o => o.t == 3 ) , b => DATAPOOL.ROOT.Enemypattern[ b.b.ToString() ] ) ;
		}
		
		internal static System.Collections.Generic.IEnumerable<Datapool.Staticdata.Enemypattern_wave> enum_boss_enemypattern_group( this Datapool.Staticdata.Areawave self )
		{
			foreach ( Datapool.Staticdata.Enemypattern xx in enum_boss_enemypattens( self ) ) {
				foreach ( Datapool.Staticdata.Enemypattern_wave yy in xx.wave ) {
					if ( yy.per > 0 || yy.otk != 0 ) {
						yield return yy ;
					}
				}
			}
		}
		
		internal static System.Collections.Generic.IEnumerable<Datapool.Staticdata.Enemy_guardian> enum_sd_enemys( this Datapool.Staticdata.Enemypattern_wave self )
		{
			return System.Linq.Enumerable.Select( System.Linq.Enumerable.Where( DATAPOOL.ROOT.Enemygroup[ self.grp.ToString() ].e , id => id != 0 ) , id => DATAPOOL.ROOT.Enemy_guardian[ id.ToString() ] ) ;
		}
		
		internal static bool has_otsukai_id( this Datapool.Staticdata.Enemypattern_wave self , int[] otsukai_ids )
		{
			return System.Linq.Enumerable.Any( otsukai_ids , x => x == self.otk ) ;
		}
		
		
		
		
		
		public static bool has_questboss( this Datapool.Staticdata.Areawave self , int[] otsukai_ids )
		{
			return System.Linq.Enumerable.Any( enum_boss_enemypattern_group( self ) , b => has_otsukai_id( b , otsukai_ids ) ) ;
		}
		
		public static void query_questboss( this Datapool.Staticdata.Areawave self , int[] otsukai_ids , out bool has_questboss , out int boss_enemy_g_id )
		{
			has_questboss = stage.has_questboss( self , otsukai_ids ) ;
			boss_enemy_g_id = 0 ;
			Datapool.Staticdata.Enemypattern_wave[] enemyA = System.Linq.Enumerable.ToArray( enum_boss_enemypattern_group( self ) ) ;
			// Matching waves are preferred; without a match only waves with positive per remain.
			// First throws if nothing remains, and the ID comes from the first enemy in the first
			// wave whose is_boss is 1.
			if ( has_questboss ) {
				enemyA = System.Linq.Enumerable.ToArray( System.Linq.Enumerable.Where( enemyA , o => has_otsukai_id( o , otsukai_ids ) ) ) ;
			} else {
				enemyA = System.Linq.Enumerable.ToArray( System.Linq.Enumerable.Where( enemyA , o => o.per > 0 ) ) ;
			}
			boss_enemy_g_id = System.Linq.Enumerable.FirstOrDefault( enum_sd_enemys( System.Linq.Enumerable.First( enemyA ) ) , e => e.is_boss == 1 ).ID ;
		}
		
	}
}
