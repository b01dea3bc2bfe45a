/*
 * Applies gear-granted abilities to player guardians before battle and toggles static flags for
 * critical hits, guarding, undying and automatic SP gain. install_gear_ability hands each of the
 * first four ability lists to the matching guardian through installto, which dispatches each entry
 * on its A and P codes. The flags are static, so a setting stays until another call changes it.
 */
namespace jalraren.battle.v20150427
{

	public static class guardian_gear_ability_misc
	{
		/*	アビリティ（初期値の補正計算含む）を反映させる	*/
		public static void install_gear_ability( this battlesysteminit_t scenario , ROOT gamedata )
		{
			// An IndexOutOfRangeException from either array is swallowed, so missing guardians or
			// ability lists are just skipped.
			for ( int xq = 0 ; xq < 4 ; xq++ ) {
				try {
					installto( scenario.guardian[ xq ].g_ability , gamedata.player.g[ xq ] ) ;
				} catch ( System.IndexOutOfRangeException ) {
				}
			}
		}
		
		
		internal static void set_normal_mode( this BattleCorePP self )
		{
			damagemisc.__CHEAT_ALLOW_CRITICAL = true ;
			damagemisc.__CHEAT_ALLOW_GUARD    = true ;
			PlayerGuardian.__CHEAT_UNDEAD     = false ;
			PlayerGuardian.__CHEAT_AUTO_SP_UP_MODE = false ;
		}
		internal static void set_tutorial_mode( this BattleCorePP self )
		{
			damagemisc.__CHEAT_ALLOW_CRITICAL = false ;
			damagemisc.__CHEAT_ALLOW_GUARD    = false ;
			PlayerGuardian.__CHEAT_UNDEAD     = true ;
			PlayerGuardian.__CHEAT_AUTO_SP_UP_MODE = true ;
		}
		
		public static void installto( this battlesysteminit_guardian_ability_0_t[] abilityinfo_from_gear , PlayerGuardian gd )
		{
			if ( abilityinfo_from_gear == null ) {
				return ;
			}
			foreach ( battlesysteminit_guardian_ability_0_t xq in abilityinfo_from_gear ) {
				// Code 2000 sets the same flags as set_tutorial_mode.
				if ( xq.A == 2000 ) {
					damagemisc.__CHEAT_ALLOW_CRITICAL = false ;
					damagemisc.__CHEAT_ALLOW_GUARD    = false ;
					PlayerGuardian.__CHEAT_UNDEAD     = true ;
					PlayerGuardian.__CHEAT_AUTO_SP_UP_MODE = true ;
				} else if ( xq.A == 3002 ) {
					//反魂の法
					gd.awake_bias = xq.R ;
					gd.last_awake_times = 1 ;
				} else if ( xq.A == 3003 ) {
					//残心の兜
					if ( BattleCorePP.unimportant.Percentage( xq.R ) ) {
						// Integer division: V of 3 gives 33, and V of 0 throws
						// DivideByZeroException.
						gd.awake_attnu = 100 / xq.V ;
						gd.last_awake_times += 1 ;
					}
				} else {
					// Other positive A codes become passive, invisible reinforce entries keyed by
					// A, lasting forever when L is 99 or more; entries with A and P both not
					// positive are ignored.
					if ( xq.A > 0 ) {
						//通常アビリティ。攻撃時以外の可能性
						if ( gd.reinforce.ContainsKey( xq.A ) ) {
							//何度も装備してても重複しない
							continue ;
						}
						gd.reinforce.Add( xq.A , new liveEffects() {ability = -1 , abilityspec = new int[]{ xq.A , xq.V } , percent_int = xq.R , live = xq.L , passive = true , infinity = xq.L >= 99 , visibility = false , trigger_type = xq.T} ) ;
					} else if ( xq.P > 0 ) {
						//つよさアップアビリティ
						switch ( (CONSTPARAM.ENUM_buff_param_id)xq.P ) {
						case CONSTPARAM.ENUM_buff_param_id.MAXHP :
							//暫定的に最大HP＝現在HPとする。
							gd.hp = gd.rawmaxhp += xq.V ;
							break ;
						case CONSTPARAM.ENUM_buff_param_id.MAXMP :
							gd.rawmaxmp += xq.V ;
							break ;
						case CONSTPARAM.ENUM_buff_param_id.PHYATK :
							gd.atk += xq.V ;
							break ;
						case CONSTPARAM.ENUM_buff_param_id.PHYDEF :
							gd.def += xq.V ;
							break ;
						case CONSTPARAM.ENUM_buff_param_id.MAGATK :
							gd.magatk += xq.V ;
							break ;
						case CONSTPARAM.ENUM_buff_param_id.MAGDEF :
							gd.magdef += xq.V ;
							break ;
						default :
							// Stat IDs without a direct field become a passive buff holding P and
							// V.
							gd.buff.Add( new liveEffects() {ability = -1 , abilityspec = new int[]{ xq.P , xq.V } , live = xq.L , passive = true , infinity = xq.L >= 99 , visibility = false } ) ;
							break ;
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds an ability record with ID -1 from an effect's spec; trigger_type must have a
		/// value, since Value throws on an empty nullable.
		/// </summary>
		internal static Datapool.Staticdata.Ability fake_ability_SD( this liveEffects self )
		{
			Datapool.Staticdata.Ability rt = new Datapool.Staticdata.Ability() ;
			rt.ID = -1 ;
			rt.proc = self.abilityspec[ 0 ] ;
			rt.effect = new int[]{ self.abilityspec[ 1 ] } ;
			rt.debuf_rate = new int[]{ self.percent_int } ;
			rt.trigger_type = self.trigger_type.Value ;
			return rt ;
		}
		
		/*	ガーディアンの装備レア度	*/
		internal static int? get_rarity( this battlesysteminit_item_abs_t item1 )
		{
			// Null when x is null; otherwise the first value of x's last entry, which throws if x
			// is empty.
			if ( item1.x == null ) {
				return null ;
			}
			return System.Linq.Enumerable.Last( item1.x )[ 0 ] ;
		}
	}
}
