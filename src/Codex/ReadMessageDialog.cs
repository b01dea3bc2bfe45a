/*
 * Lists opened presents in a dialog. Before the screen initializes, it reads the open entries from
 * the present box pool, adds one ItemCell to the grid for each entry, sets that cell's reward, and
 * wires the close button to close the dialog. InitialRequestData requests nothing and finishes at
 * once.
 */
using Codex.Home;
using System.Collections;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class ReadMessageDialog : ScreenBase
    {
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private GameObject gridContainer;
        [SerializeField]
        private GameObject ItemCell;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // 開封情報を取得する
            var open = DATAPOOL.ROOT.presentbox_open.OpenArray();

            // オープンギフト情報をセット
            foreach (HomeExtraData present in open)
            {
                this.gridContainer.Add(ItemCell).GetComponent<PresentRewardDialogCell>().SetReward(present);
            }

            this.closeButton
            .OnClickAsObservable()
            .Subscribe(_ => SingletonBase<ScreenManager>.Instance.CloseDialog())
            .AddTo(this.gameObject)
            ;

            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
    }
}
