/*
 * Fills one rarity page from a Gacha_title_info_v2 row by handing it to firstBox to build its
 * text, then showing that box.
 */
namespace Codex
{
    using Datapool.Staticdata;
    using UnityEngine;

    public class GachaRarityScrollViewController : MonoBehaviour
    {
        [SerializeField]
        private GachaRarityBox lastBox;
        [SerializeField]
        private GachaRarityBox firstBox;

        public void CreateView(Gacha_title_info_v2 titleInfo)
        {
            this.firstBox.CreateGachaText(titleInfo);
            this.firstBox.SetActive(true);
        }
    }
}
