namespace Codex
{
	/// <summary>
	/// What a guardian view needs from any guardian record: owned (guardian_t), a helper's
	/// (helper_gd_t), a cached one (cache_gd_t) or a lottery preview (GachaGd_t).
	/// </summary>
	public interface IGuardian_t
	{
		string Uid();
		string UniqueId();
		Datapool.Staticdata.Player_guardian Sdata();
		string Name();
		int Level();
		int Exp();
		int Reincarnation();
		int BoostHp();
		int BoostAtk();
		int BoostDef();
		int BoostInt();
		int BoostMgr();
		int BoostLuck();
		int PersonalType();
		guardian_gear_t[] Gear();
	}
}
