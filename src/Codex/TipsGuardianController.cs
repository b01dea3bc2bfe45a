/*
 * Fills one tips card with a model's name, a star line for its rarity, flavor text in Japanese or
 * English and a render texture image.
 */
namespace Codex
{
    using Datapool.Staticdata;
    using UnityEngine;
    using UnityEngine.UI;

    public class TipsGuardianController : MonoBehaviour
    {
        [SerializeField]
        private Text guardianName;
        [SerializeField]
        private Text rarityText;
        [SerializeField]
        private Text flavorText;
        [SerializeField]
        private RawImage guardianImage;

        public void SetData(Tipsmodel guardianData, RenderTexture tex)
        {
            guardianName.text = guardianData.name;
            SetRairty(guardianData.rarity);

            // A Japanese system language shows flavor_text; every other language shows
            // flavor_text_eng.
            flavorText.text = (Application.systemLanguage == SystemLanguage.Japanese) ? guardianData.flavor_text : guardianData.flavor_text_eng;

            guardianImage.texture = tex;
        }

        /// <summary>
        /// Appends one star per rarity point to the current label text, e.g. rarity 3 adds "★★★"; a
        /// rarity of 0 or less adds nothing.
        /// </summary>
        private void SetRairty(int rarity)
        {
            for(int i = 0; i < rarity; i++)
            {
                rarityText.text += "★";
            }
        }
    }
}
