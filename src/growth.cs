/*
 * Computes a guardian's stat at a given level by linear interpolation between a low and a high
 * value, with one overload for player records and one for enemy records. Player versions run from
 * the min value at level 1 to the max value at levelcap. Enemy versions run from the new value at
 * minlevel to the max value at maxlevel, dividing by safe_levelcap. The stat gap is multiplied
 * before the integer division, so only the final quotient is truncated.
 */
using Datapool;
using Datapool.Staticdata;
using Cpx;

public static class growth
{
    public static int lv_phyatk(this Player_guardian sd, int level)
    {
        // Example: minatk 100, maxatk 190, levelcap 10, level 4 gives 100 + 90*3/9 = 130.
        var p = sd.minatk+((sd.maxatk - sd.minatk) * (level-1) / (sd.levelcap-1));
        return p;
    }

    /// <summary>
    /// Returns 1 when either level bound is 0 or both are equal, so the enemy formulas then add
    /// (level - minlevel) times the whole stat gap; otherwise returns the level span.
    /// </summary>
    internal static int safe_levelcap(this Enemy_guardian sd){
        if(sd.maxlevel == 0 || sd.minlevel == 0 || sd.maxlevel == sd.minlevel){
            return 1;
        }else{
            return sd.maxlevel - sd.minlevel;
        }
    }

    public static int lv_phyatk(this Enemy_guardian sd, int level)
    {
        // Example: newatk 100, maxatk 300, minlevel 10, maxlevel 20, level 15 gives 100 + 200*5/10
        // = 200.
        var p = sd.newatk+((sd.maxatk - sd.newatk) * (level - sd.minlevel) / safe_levelcap(sd));
        return p;
    }

    public static int lv_phydef(this Player_guardian sd, int level)
    {
        var p = sd.mindef+((sd.maxdef - sd.mindef) * (level-1) / (sd.levelcap-1));
        return p;
    }
    public static int lv_phydef(this Enemy_guardian sd, int level)
    {
        return sd.newdef+((sd.maxdef - sd.newdef) * (level - sd.minlevel) / safe_levelcap(sd));
    }
    public static int lv_magatk(this Player_guardian sd, int level)
    {
        var p = sd.minmagatk+((sd.maxmagatk - sd.minmagatk) * (level-1) / (sd.levelcap-1));
        return p;
    }
    public static int lv_magatk(this Enemy_guardian sd, int level)
    {
        return sd.newmagatk+((sd.maxmagatk - sd.newmagatk) * (level - sd.minlevel) / safe_levelcap(sd));
    }

    public static int lv_magdef(this Player_guardian sd, int level)
    {
        var p = sd.minmagdef + ((sd.maxmagdef - sd.minmagdef) * (level - 1) / (sd.levelcap - 1));
        return p;
    }
    public static int lv_magdef(this Enemy_guardian sd, int level)
    {
        return sd.newmagdef + ((sd.maxmagdef - sd.newmagdef) * (level - sd.minlevel) / safe_levelcap(sd));
    }
    
    public static int lv_hp(this Player_guardian sd, int level)
    {
        var p = sd.minhp+((sd.maxhp - sd.minhp) * (level-1) / (sd.levelcap-1));
        return p;
    }

    public static int lv_hp(this Enemy_guardian sd, int level)
    {
        return sd.newhp+((sd.maxhp - sd.newhp) * (level - sd.minlevel) / safe_levelcap(sd));
    }

    public static int lv_luck(this Player_guardian sd, int level)
    {
        var p = sd.minluck + ((sd.maxluck - sd.minluck) * (level - 1) / (sd.levelcap - 1));
        return p;
    }
}
