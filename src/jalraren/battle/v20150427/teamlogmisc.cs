/*
 * Snapshots guardians into currentGuardianState records for battle logs, one per array slot. The
 * interface overload dispatches on runtime type to the player or enemy overload and returns null
 * for anything else, including a null slot.
 */
namespace jalraren.battle.v20150427
{
	public static class teamlogmisc
	{
		internal static SingleTurnbattleLogs.currentGuardianState[] enumerateAllGuardiansStates( this IAnyGuardian[] src )
		{
			return System.Linq.Enumerable.ToArray( System.Linq.Enumerable.Select( src , yy => yy.stateexport() ) ) ;
		}
		public static SingleTurnbattleLogs.currentGuardianState stateexport( this IAnyGuardian self )
		{
			if ( self is PlayerGuardian ) {
				return ( self as PlayerGuardian ).stateexport() ;
			} else if ( self is EnemyGuardian ) {
				return ( self as EnemyGuardian ).stateexport() ;
			} else {
				return null ;
			}
		}
		public static SingleTurnbattleLogs.currentGuardianState stateexport( this PlayerGuardian self )
		{
			SingleTurnbattleLogs.currentGuardianState rt = new SingleTurnbattleLogs.currentGuardianState() ;
			rt.data_id = self.data_id ;
			rt.hp    = self.hp ;
			rt.mp    = self.mp ;
			rt.sp    = self.sp ;
			rt.maxhp = self.maxhp ;
			rt.maxsp = self.maxsp ;
			// Players get -1 for next and is_boss and are never marked as quests.
			rt.next  = -1 ;
			rt.buffs = self.enumGuardianEffectIDs() ;
			rt.is_boss = -1 ;
			rt.owner     = self.owner ;
			rt.pos       = self.order ;
			rt.nameplate = self.nameplate ;
			rt.is_quest = 0 ;
			return rt ;
		}
		public static SingleTurnbattleLogs.currentGuardianState stateexport( this EnemyGuardian self )
		{
			SingleTurnbattleLogs.currentGuardianState rt = new SingleTurnbattleLogs.currentGuardianState() ;
			rt.data_id = self.data_id ;
			rt.hp    = self.hp ;
			rt.sp    = self.sp ;
			rt.maxhp = self.maxhp ;
			rt.maxsp = self.maxsp ;
			// Enemies export no mp; is_boss is folded to 0 or 1, and is_quest must have a value
			// since Value throws when it is null.
			rt.next  = self.beforehead ;
			rt.buffs = self.enumGuardianEffectIDs() ;
			rt.is_boss = self.is_boss <= 0 ? 0 : 1 ;
			rt.pos       = self.order ;
			rt.nameplate = null ;
			rt.is_quest = ! self.is_quest.Value ? 0 : 1 ;
			return rt ;
		}
	}
}
