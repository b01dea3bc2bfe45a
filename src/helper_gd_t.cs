/*
 * helper_gd_t holds a helper guardian's settable fields and serves them through IGuardian_t. It
 * has no exp field. Instead, Exp is derived from the static guardian record and the stored level
 * through SD_PlayerGuardianExt.ToExp, so level should be set before Exp is read. Sdata looks up
 * that record by guardian_id on every call, and Name falls back to it when the stored name is null
 * or empty.
 */
using Codex;
using Datapool.Staticdata;

public class helper_gd_t : IGuardian_t
{
    public string uid { get; set; }
    public string unique_id { get; set; }
    public int guardian_id { get; set; }
    public string name { get; set; }
    public int level { get; set; }
    public int luck { get; set; }
    public int reincarnation { get; set; }
    public int boost_hp { get; set; }
    public int boost_atk { get; set; }
    public int boost_def { get; set; }
    public int boost_int { get; set; }
    public int boost_mgr { get; set; }
    public int boost_luck { get; set; }
    public int personal_id { get; set; }

    public guardian_gear_t[] gears { get; set; }

    public helper_gd_t() { }

    #region インターフェース

    public string Uid()
    {
        return uid;
    }
    public string UniqueId()
    {
        return unique_id;
    }

    public Player_guardian Sdata()
    {
        // Each call repeats the lookup, which Name's fallback and Exp both rely on.
        return DatapoolFinderEx.findById<Player_guardian, int>(DATAPOOL.ROOT.Player_guardian, this.guardian_id);
    }

    // 常に名前情報は存在する
    public string Name()
    {
        return string.IsNullOrEmpty(name) ? Sdata().name : name;
    }

    public int Level()
    {
        return level;
    }

    public int Exp()
    {
        // Each call does a record lookup followed by the level-to-exp conversion, and reads the
        // level set at that moment.
        return Codex.SD_PlayerGuardianExt.ToExp(this.Sdata(), level);
    }

    public int Luck()
    {
        return luck;
    }

    public int Reincarnation()
    {
        return reincarnation;
    }

    public int BoostHp()
    {
        return boost_hp;
    }

    public int BoostAtk()
    {
        return boost_atk;
    }

    public int BoostDef()
    {
        return boost_def;
    }

    public int BoostInt()
    {
        return boost_int;
    }
    public int BoostMgr()
    {
        return boost_mgr;
    }

    public int BoostLuck()
    {
        return boost_luck;
    }

    public int PersonalType()
    {
        return personal_id;
    }

    public guardian_gear_t[] Gear()
    {
        // Returns the array as set, which is null until gears is assigned.
        return gears;
    }

    #endregion
}
