/*
 * A result cell for any drawn reward, built on the guardian cell. It sets the thumbnail sprite and
 * material from the reward data and picks the orb background from a rarity derived for each reward
 * type. The element, rarity and new-badge images are left as they are.
 */
using Codex;
using Datapool.Staticdata;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class GetItemCell : GetGuardianCell
{

    /// <summary>
    /// 排出されたアイテムのサムネや品質の準備
    /// </summary>
    /// <param name="reward"></param>
    public IObservable<Unit> CreateRewardItemAsObservable(Codex.Gacha.GachaExtraData reward)
    {
        return Observable.FromCoroutine(() => CreateItem(reward));
    }

    /// <summary>
    /// Only the thumbnail and orb are set, and the guardian field stays unassigned.
    /// </summary>
    protected IEnumerator CreateItem(Codex.Gacha.GachaExtraData reward)
    {
        Thumnail.sprite = reward.rewardData.Sprite();
        Thumnail.material = reward.rewardData.Material();
        var rarity = GetRarity(reward);
        itemBox.sprite = OrbCreate(rarity);
        yield break;
    }

    /// <summary>
    /// レアリティ取得
    /// </summary>
    /// <param name="reward"></param>
    /// <returns></returns>
    protected int GetRarity(Codex.Gacha.GachaExtraData reward)
    {
        switch (reward.rewardType)
        {
            //★(英霊)
            case CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_REAL:
                var guardian = reward.rewardData as Player_guardian;
                return guardian.rarity;

            //英霊玉
            case CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_ORB:
                var orb = DATAPOOL.ROOT.Playerguardian_orb.findById(reward.rewardData.ItemId());
                var orbGuardian = orb.SdPlayerGuardian();
                return orbGuardian.rarity;

            //英霊ぞくせい(きせき)
            case CONSTPARAM.ENUM_reward_type.REWARD_MAGICSTONE:
                var element = reward.rewardData as Magicstone;
               var rarity = element.rarity;
               // For example, a rarity 5 magic stone returns 4 and gets a gold orb, not rainbow.
               return rarity > 4 ? 4 : rarity;

            //チケット
            case CONSTPARAM.ENUM_reward_type.REWARD_TICKET:
                var ticket = reward.rewardData as Ticket;
                return ticket.rarity;
            case CONSTPARAM.ENUM_reward_type.REWARD_GEAR:
                var gear = reward.rewardData as Gear_main;
                return 4; ;
            // These types fall through to the default case, which logs a warning and returns 1,
            // giving a black orb.
            case CONSTPARAM.ENUM_reward_type.REWARD_NON:
            case CONSTPARAM.ENUM_reward_type.REWARD_POINT:
            case CONSTPARAM.ENUM_reward_type.REWARD_QUEST:
            case CONSTPARAM.ENUM_reward_type.REWARD_BATTLE:
            case CONSTPARAM.ENUM_reward_type.REWARD_FUNCTION:

            default:
                CodexUtil.WLog(string.Format("no difine rewardType :{0}", reward.rewardType));
                return 1;
        }
    }
}
