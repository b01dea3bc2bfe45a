/*
 * Shows one otukai with its clear mark and name, and for progress-type entries its current count
 * and goal as "n" and "/goal".
 */
using CodexDataPath;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Codex.Quest
{
    public class QuestReceiveOtukaiView : Object2D
    {
        [SerializeField]
        Image clearMarkImage;
        [SerializeField]
        Text otukaiText;
        [SerializeField]
        Text otukaiItemNumText;
        [SerializeField]
        Text otukaiItemMaxText;

        public void SetView(QuestOtukaiInfo otukai)
        {
            clearMarkImage.enabled = otukai.isClear;
            otukaiText.text = otukai.sdata.name;
            // Non-progress entries hide both count texts, and nothing in this method enables them
            // again.
            if(otukai.sdata.IsProgressOtukai())
            {
                otukaiItemNumText.text = otukai.itemNumStr;
                otukaiItemMaxText.text = "/" + otukai.itemNumMax;
            }
            else
            {
                otukaiItemNumText.enabled =false;
                otukaiItemMaxText.enabled = false;
            }
        }
    }
}
