/*
 * Holds a team's guardian slots and derives liveness, random live picks and chain-attack state
 * from them. Player and enemy teams share the slot array and expose it as typed arrays; chain
 * state is three counters that continues_team_chain updates and export_chain and import_chain
 * carry as an array in to, count, series order.
 */
namespace jalraren.battle.v20150427
{
	public class AnyTeam
	{
		protected IAnyGuardian[] _g ;
		public IAnyGuardian this[ int indexer ]
		{
			get
			{
				if ( indexer < 0 || _g.Length <= indexer ) {
					throw new tinyError( "範囲外の人数参照:" ) ;
				}
				return _g[ indexer ] ;
			}
			set
			{
				_g[ indexer ] = value ;
			}
		}
		public int count()
		{
			return _g.Length ;
		}
		/// <summary>
		/// Counts non-null slots for which is_live holds; ensureGuardianStanding throws
		/// NoGuardianExists when this is zero.
		/// </summary>
		public int lives
		{
			get{
				int writelength = 0 ;
				for ( int xq = 0 ; xq < _g.Length ; xq++ ) {
					if ( _g[ xq ] == null ) {
						continue ;
					}
					if ( IAnyGuardianMethods.is_live( _g[ xq ] ) ) {
						writelength++ ;
					}
				}
				return writelength ;
			}
		}
		public void ensureGuardianStanding()
		{
			if ( lives == 0 ) {
				throw new NoGuardianExists() ;
			}
		}
		public int[] enumLiveGuardianIndexes()
		{
			System.Collections.Generic.List<int> rt = new System.Collections.Generic.List<int>() ;
			for ( int xq = 0 ; xq < _g.Length ; xq++ ) {
				if ( _g[ xq ] == null ) {
					continue ;
				}
				if ( IAnyGuardianMethods.is_live( _g[ xq ] ) ) {
					rt.Add( xq ) ;
				}
			}
			return rt.ToArray() ;
		}
		/// <summary>
		/// Picks one index among the live ones via the shared random source, or -1 when none are
		/// live.
		/// </summary>
		public int getRandomSelectLiveGuardian()
		{
			int[] writelength = enumLiveGuardianIndexes() ;
			if ( writelength.Length == 0 ) {
				return -1 ;
			}
			return writelength[ BattleCorePP.unimportant.Next( writelength.Length ) ] ;
		}


		//連続攻撃
		internal int team_chain_to{get;set;}
		internal int team_chain_count{get;set;}
		internal int team_chain_series{get;set;}
		
		internal int[] export_chain()
		{
			return new int[]{ team_chain_to , team_chain_count , team_chain_series } ;
		}
		internal void import_chain( int[] src )
		{
			// A null source sets all three to 0, unlike team_chain_reset's -1, 1, 0.
			if ( src == null ) {
				src = new int[ 3 ] ;
			}
			team_chain_to     = src[ 0 ] ;
			team_chain_count  = src[ 1 ] ;
			team_chain_series = src[ 2 ] ;
		}
		
		public void team_chain_reset()
		{
			team_chain_to     = -1 ;
			team_chain_count  = 1 ;
			team_chain_series = 0 ;
		}
		//通常攻撃のときに呼ぶことで-1ターゲットやその他の無効化を避ける
		public void continues_team_chain( int to , int series )
		{
			//-1とか0とか純粋なbasic_attackはチェイン数を常時1で固定
			bool should_skip = false ;
			var skill = DatapoolFinder.findbySeries( DATAPOOL.ROOT.Ability , series ) ;
			should_skip = abilitymisc.is_basic_attack( skill ) ;
			
			// Repeating the same target and series raises the count, capped at 2, unless the
			// series is a basic attack; e.g. three hits on target 2 with series 5 give 1, 2, 2.
			// Any change restarts at 1.
			if ( team_chain_to == to && team_chain_series == series && ! should_skip ) {
				team_chain_count += 1 ;
				if ( 2 < team_chain_count ) {
					team_chain_count = 2 ;
				}
			} else {
				team_chain_count  = 1 ;
				team_chain_to     = to ;
				team_chain_series = series ;
			}
		}
	}
	public class NoGuardianExists : System.Exception
	{
	}
	
	public class PlayerTeam : AnyTeam
	{
		public PlayerGuardian[] g
		{
			get
			{
				// The cast through object relies on array covariance, so it throws
				// InvalidCastException unless the stored array really is a PlayerGuardian array.
				return ( PlayerGuardian[] ) ( object )_g ;
			}
			set
			{
				_g = value ;
			}
		}
		public SingleTurnbattleLogs.currentGuardianState[] enumerateAllGuardiansStates()
		{
			return teamlogmisc.enumerateAllGuardiansStates( g ) ;
		}
		internal bool fakemultimode ;
		public System.Collections.Generic.IEnumerable<PlayerGuardian> by_owner( string owner_id )
		{
			// Keeps guardians owned by owner_id, or all when fakemultimode is set, or those whose
			// owner starts with an asterisk.
			return System.Linq.Enumerable.Where( g , o => o.owner == owner_id || this.fakemultimode || o.owner[ 0 ] == '*' ) ;
		}
	}
	public class EnemyTeam : AnyTeam
	{
		public EnemyGuardian[] g
		{
			get
			{
				return ( EnemyGuardian[] ) ( object )_g ;
			}
			set
			{
				_g = value ;
			}
		}
		public SingleTurnbattleLogs.currentGuardianState[] enumerateAllGuardiansStates()
		{
			return teamlogmisc.enumerateAllGuardiansStates( g ) ;
		}
		public bool is_bosslive()
		{
			// Only the first guardian with is_boss 1 decides; with none the result is false.
			bool rt = false ;
			foreach ( EnemyGuardian gd in PP_targettingmisc.enumAllGuardians( this ) ) {
				if ( gd.is_boss == 1 ) {
					rt = gd.is_live() ;
					break ;
				}
			}
			return rt ;
		}
	}
}
