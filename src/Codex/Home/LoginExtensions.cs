/*
 * Turns a login-bonus catalog entry's reward list into LoginExtraData, which hands id, type and
 * count to CodexRewardData and keeps the source reward record in home_t.
 */
namespace Codex.Home
{
    using Datapool.Staticdata;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Linq;
    using Debug = UnityEngine.Debug;

    public static class LoginExtensions
    {
        /// <summary>
        /// ToArray makes the result indexable; CumulativeLogin reads only element 0.
        /// </summary>
        public static LoginExtraData[] loginItemArray(this Loginbonus_catalog_dict self)
        {
            //報酬は１つ
            //複数はいる予定だったが, 選択式になることが解り, ドロップ式に
            return self.reward
                .Select(item => new LoginExtraData(item.id, item.type, item.num, item))
                .ToArray();
        }
    }

    public class LoginExtraData : LoginRewardData<Loginbonus_catalog_dict_reward>
    {

        public LoginExtraData(int id, int type, int num, Loginbonus_catalog_dict_reward t) : base(id, type, num, t){}
    }

    public class LoginRewardData<T> : CodexRewardData where T : Loginbonus_catalog_dict_reward
    {
        protected T home_t;


        public LoginRewardData(int id, int type, int num, T t) : base(id, type, num) {

            home_t = t;
        }
    }
}
