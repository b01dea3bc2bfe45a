/*
 * Extension helpers over battle log types that build the turn sprite name from the next value and
 * resolve current and awaken-target abilities through the static data pool.
 */
using UnityEngine;
using Datapool.Staticdata;

namespace jalraren.battle.v20150427
{
  public static class SingleTurnBattleLogExt
  {
    public static Sprite                getTurnImage(this SingleTurnbattleLogs.currentGuardianState self)
    {
      return Codex.SpriteLoader.loadSprite("battle_turn" + self.next);
    }
    public static Ability               CurrentAbility(this abilityAwake self)
    {
      return DATAPOOL.ROOT.Ability.findById(self.current);
    }
    public static Ability               NextAbility(this abilityAwake self)
    {
      // A zero or negative awake_to means there is no awakening target, so null comes back without
      // a lookup.
      if (self.awake_to <= 0)
        return null;
      return DATAPOOL.ROOT.Ability.findById(self.awake_to);
    }
  }
}
