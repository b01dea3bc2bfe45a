/*
 * Fills one reward row with the reward's sprite, material, name and count.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using Datapool.Staticdata;

namespace Codex
{
    public class QuestRewardCell : CustomCellView<CodexRewardData>
    {
        [SerializeField]
        Image thumbnailImage;
        [SerializeField]
        Text ItemName;
        [SerializeField]
        Text ItemNum;

        protected override IEnumerator SetCell(CodexRewardData reward)
        {
            thumbnailImage.sprite = reward.Sprite();
            thumbnailImage.material = reward.Material();
            // E.g. NumStr "3" gives "<name> x 3個" in the Japanese app and "<name> x 3" elsewhere,
            // so ItemNum is emptied.
            ItemName.text = reward.Name() + string.Format(" x {0}{1}",reward.NumStr(),ApplicationManager.IsJpApp ? "個": string.Empty);
            ItemNum.text =  string.Empty;
            // Ends in a single step; nothing is awaited.
            yield break;
        }
    }
}
