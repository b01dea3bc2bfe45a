/*
 * Serializable holder for one gacha's group, titles, selected title, state and ticket;
 * GachaResultScreen reads its group and title.
 */
namespace Codex
{
    using CONSTPARAM;
    using Datapool.Staticdata;
    using System;

    [Serializable]
    public class GachaData
    {
        public Gacha_group group;
        public Gacha_title[] titles;
        public Gacha_title title;
        public GACHA_STATE state;
        public item_ticket_t ticket;
        private CONSTPARAM.Screen_text.ENUM_ID textConst = CONSTPARAM.Screen_text.ENUM_ID.DIALOG_B_90;
    }
}
