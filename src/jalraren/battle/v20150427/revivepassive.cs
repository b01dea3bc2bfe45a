/*
 * Brings a dead guardian back from its reinforce entry keyed 50, which reinforce_maybe_revive
 * tries by passing every key.
 */
namespace jalraren.battle.v20150427
{
    public static class revivepassive
    {
        public static void reinforce_maybe_revive(this IAnyGuardian g1)
        {
            foreach (int p_id in g1.reinforce.Keys)
            {
                g1.PP_raiseRevive(p_id);
            }
        }

        public static void PP_raiseRevive(this IAnyGuardian self, int proc_id)
        {
            // Every key except 50 is ignored.
            if (proc_id != 50)
            {
                return;
            }
            var proc = self.reinforce[proc_id];
            if (self.is_dead()) //自分は死んでいる
            {
                // percent is read with Value, so a key-50 entry needs a chance set.
                if (BattleCorePP.unimportant.Percentage(proc.percent.Value)) // 発動確率に当たったら
                {
                    ((OAnyGuardian)self).__timeline.builder(self, CDXstorytype.ABILITY_PASSIVE, 0, proc.ability).Append();
                    self.revive();
                    // A revived guardian returns at full maxhp.
                    self.mod_hp = self.maxhp;
                }
                //いずれにしても消滅する
                proc.passive = false;
                proc.forget();
            }
        }
    }
}
