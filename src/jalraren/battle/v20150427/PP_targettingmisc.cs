/*
 * Turns a target-type code and a chosen position into the guardians an action hits, as extension
 * methods over a team. The two PP_enumerate methods map codes to the TE_ helpers, which yield
 * PP_targettingIterator items flagged as centre or not. Enemy-side helpers honour covering: a
 * guardian whose reinforce entry 100 names another slot is redirected there while that slot lives,
 * and the entry is dropped once it dies. Most helpers are iterators, so their checks and any entry
 * removal happen only when the result is enumerated.
 */
namespace jalraren.battle.v20150427
{
	public static class PP_targettingmisc
	{
		/// <summary>
		/// Yields occupied slots in index order, skipping null ones; dead guardians are still
		/// included.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<IAnyGuardian> enumAllGuardians( this AnyTeam self )
		{
			for ( int xq = 0 ; xq < self.count() ; xq++ ) {
				if ( self[ xq ] == null ) {
					continue ;
				}
				yield return self[ xq ] ;
			}
			yield break ;
		}
		
		/// <summary>
		/// Asserts the guardian is not covered by another: an entry 100 is allowed only when its
		/// first spec value equals the guardian's own order.
		/// </summary>
		internal static void ensureNotCovered( this IAnyGuardian self )
		{
			if ( self.reinforce.ContainsKey( 100 ) ) {
				Assertion.ensure( self.reinforce[ 100 ].abilityspec[ 0 ] == self.order , "「庇われてる」のを攻撃しようとしている" ) ;
			}
		}
		internal static bool isCovered( this IAnyGuardian self )
		{
			return self.reinforce.ContainsKey( 100 ) && self.reinforce[ 100 ].abilityspec[ 0 ] != self.order ;
		}
		/// <summary>
		/// If the slot at index is covered, index moves to the covering slot when that guardian has
		/// hp above zero; otherwise entry 100 is removed and index stays. Only one hop is taken, so
		/// the callers' ensureNotCovered check fails when the new slot is itself covered.
		/// </summary>
		internal static void fallbackCovered( this AnyTeam self , ref int index )
		{
			if ( self[ index ].isCovered() ) {
				int xq = self[ index ].reinforce[ 100 ].abilityspec[ 0 ] ;
				if ( self[ xq ].hp > 0 ) {
					//庇われガーディアンが生きてるので攻撃される
					index = xq ;
				} else {
					//庇われてるけど死んでる。庇いパワーを消さないと
					self[ index ].reinforce.Remove( 100 ) ;
				}
			}
		}
		
		internal static System.Collections.Generic.IEnumerable<PP_targettingIterator> TE_single( this AnyTeam self , int index , bool allowcovering )
		{
			if ( allowcovering ) {
				fallbackCovered( self , ref index ) ;
				ensureNotCovered( self[ index ] ) ;
			}
			yield return new PP_targettingIterator() {iscenter = true , gd = self[ index ]} ;
			yield break ;
		}
		/// <summary>
		/// Yields every slot with hp above zero, marking only the possibly redirected target as
		/// centre.
		/// </summary>
		internal static System.Collections.Generic.IEnumerable<PP_targettingIterator> TE_all( this AnyTeam self , int target , bool allowcovering )
		{
			if ( allowcovering ) {
				fallbackCovered( self , ref target ) ;
				ensureNotCovered( self[ target ] ) ;
			}
			for ( int xq = 0 ; xq < self.count() ; xq++ ) {
				if ( self[ xq ].hp > 0 ) {
					yield return new PP_targettingIterator() {iscenter = xq == target , gd = self[ xq ]} ;
				}
			}
		}
		internal static System.Collections.Generic.IEnumerable<PP_targettingIterator> TE_all_eq( this AnyTeam self )
		{
			for ( int xq = 0 ; xq < self.count() ; xq++ ) {
				if ( self[ xq ] != null && self[ xq ].hp > 0 ) {
					yield return new PP_targettingIterator() {iscenter = true , gd = self[ xq ]} ;
				}
			}
		}
		/// <summary>
		/// Yields slots with hp above zero whose order differs from iam, each marked as centre.
		/// </summary>
		internal static System.Collections.Generic.IEnumerable<PP_targettingIterator> TE_all_other( this AnyTeam self , int iam )
		{
			for ( int xq = 0 ; xq < self.count() ; xq++ ) {
				if ( self[ xq ].hp > 0 && self[ xq ].order != iam ) {
					yield return new PP_targettingIterator() {iscenter = true , gd = self[ xq ]} ;
				}
			}
			yield break ;
		}
		/// <summary>
		/// Draws count picks independently from the live guardians, so one guardian can be yielded
		/// more than once; stops early once none are live, and each pick is redirected for covering
		/// on its own.
		/// </summary>
		internal static System.Collections.Generic.IEnumerable<PP_targettingIterator> TE_random( this AnyTeam self , int count , bool allowcovering )
		{
			for ( int ii = 0 ; ii < count ; ii++ ) {
				int xq = self.getRandomSelectLiveGuardian() ;
				if ( xq < 0 ) {
					break ;
				}
				if ( allowcovering ) {
					fallbackCovered( self , ref xq ) ;
					ensureNotCovered( self[ xq ] ) ;
				}
				yield return new PP_targettingIterator() {iscenter = true , gd = self[ xq ]} ;
			}
		}
		
		
		
		
		
		
		/// <summary>
		/// Linear search returning the first index holding value, or -1 when absent.
		/// </summary>
		internal static int search( this int[] self , int value )
		{
			for ( int xq = 0 ; xq < self.Length ; xq++ ) {
				if ( self[ xq ] == value ) {
					return xq ;
				}
			}
			return -1 ;
		}
		internal static System.Collections.Generic.IEnumerable<PP_targettingIterator> emptyiter()
		{
			yield break ;
		}
		internal static System.Collections.Generic.IEnumerable<PP_targettingIterator> PP_enumerateEnemyGuardiansBy( this AnyTeam enemyteam , int targettype , int enemypos )
		{
			// As an iterator, this assertion and the enemyIter call run on first enumeration;
			// codes 11 to 18 choose a target sequence and any other code yields nothing.
			Assertion.ensure( enemypos >= 0 , "whatenemy invalid" ) ;
			System.Collections.Generic.List<newtargetting> new_t = abilityattackimpl.enemyIter( enemyteam , DATAPOOL.ROOT.Abilitytarget[ targettype.ToString() ] , enemypos ) ;
			System.Collections.Generic.IEnumerable<PP_targettingIterator> targetenum = null ;
			switch ( targettype ) {
			case 11 :
				targetenum = TE_single( enemyteam , enemypos , true ) ;	//選択敵１人
				break ;
			case 13 :
				targetenum = TE_all( enemyteam , enemypos , true ) ;	//選択敵との余りの敵全員
				break ;
			case 12 :
				targetenum = TE_all_eq( enemyteam ) ;	//敵全員
				break ;
			case 14 :
				targetenum = TE_random( enemyteam , 1 , true ) ;	//ランダムに敵１人
				break ;
			case 15 :
				targetenum = TE_random( enemyteam , 2 , true ) ;	//ランダムに敵2人
				break ;
			case 16 :
				targetenum = TE_random( enemyteam , 3 , true ) ;	//ランダムに敵3人
				break ;
			case 17 :
				targetenum = TE_random( enemyteam , 4 , true ) ;	//ランダムに敵4人
				break ;
			case 18 :
				targetenum = TE_random( enemyteam , 5 , true ) ;	//ランダムに敵5人
				break ;
			default :
				targetenum = emptyiter() ;
				break ;
			}
			// Walks the chosen sequence while reading the matching new_t entry, so new_t must hold
			// at least as many entries as targets yielded; the item yielded is the one from the
			// chosen sequence.
			int pos = 0 ;
			foreach ( PP_targettingIterator old_targetting in targetenum ) {
				newtargetting zzz = new_t[ pos ] ;
				PP_targettingIterator compatible = new PP_targettingIterator() {gd = enemyteam[ zzz.pos ] , iscenter = zzz.centering} ;
				yield return old_targetting ;
				pos++ ;
			}
		}
		internal static System.Collections.Generic.IEnumerable<PP_targettingIterator> PP_enumerateFriendGuardiansBy( this AnyTeam selfteam , int targettype , int friendpos , int iampos )
		{
			// Not an iterator, so this assertion and friendIter run at call time; friend targeting
			// never applies covering.
			Assertion.ensure( friendpos >= 0 , "whatenemy invalid" ) ;
			System.Collections.Generic.List<newtargetting> new_t = abilityattackimpl.friendIter( selfteam , DATAPOOL.ROOT.Abilitytarget[ targettype.ToString() ] , friendpos , iampos ) ;
			System.Collections.Generic.IEnumerable<PP_targettingIterator> targetenum = null ;
			switch ( targettype ) {
			case 0 :
				targetenum = TE_single( selfteam , iampos , false ) ;	//自分
				break ;
			case 2 :
				targetenum = TE_all_eq( selfteam ) ;	//味方全員
				break ;
			case 3 :
				targetenum = TE_all( selfteam , friendpos , false ) ;	//選択味方との余りの味方全員
				break ;
			case 19 :
				// Every teammate with hp above zero except the one whose order equals iampos.
				targetenum = TE_all_other( selfteam , iampos ) ;
				break ;
			case 1 :
				targetenum = TE_single( selfteam , friendpos , false ) ;	//味方１人
				break ;
			case 4 :
				targetenum = TE_random( selfteam , 1 , false ) ;	//ランダムに味方１人
				break ;
			case 5 :
				targetenum = TE_random( selfteam , 2 , false ) ;	//ランダムに味方2人
				break ;
			case 6 :
				targetenum = TE_random( selfteam , 3 , false ) ;	//ランダムに味方3人
				break ;
			case 7 :
				targetenum = TE_random( selfteam , 4 , false ) ;	//ランダムに味方4人
				break ;
			case 8 :
				targetenum = TE_random( selfteam , 5 , false ) ;	//ランダムに味方5人
				break ;
			default :
				targetenum = emptyiter() ;
				break ;
			}
			return targetenum ;
		}
	}
}
