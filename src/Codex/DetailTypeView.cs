/*
 * Shows the guardian's current personality name and description. For the player's own non-helper
 * guardian, it also lists every other personality as a DetailTypeCell. Clicks from all cells are
 * merged into one chain: open the change dialog for the clicked bonus, wait for its button result,
 * send the personality change through GuardianPersonal, and refresh the view with the returned
 * guardian info. The refresh reuses the existing cells instead of creating new ones.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using CodexDatapool;
using UniRx;
using Unity.Linq;
using UnityEngine.UI;
using System.Linq;
using CONSTPARAM;

namespace Codex
{
    /// <summary>
    /// 性格のページ詳細項目
    /// 各項目を管理する
    /// GuardianDetailScreen / FriendDetailScreen / GuardianScreenDetail で使われている
    /// </summary>
    public class DetailTypeView : Object2D
    {
        [SerializeField] private TextMeshProUGUI TypeName;
        [SerializeField] private TextMeshProUGUI Shadow;
        [SerializeField] private Text DetailText;
        [SerializeField] private GameObject Arrow;
        [SerializeField] private GameObject MessageBack;
        [SerializeField] private GameObject layoutContants;
        [SerializeField] private GameObject resTypeCell;
        [SerializeField] private GameObject resPersonalChangeDialog;

        /// <summary>
        /// Cells in the same order as the filtered personality list they were created from.
        /// </summary>
        private List<DetailTypeCell> types = new List<DetailTypeCell>();
        private List<GameObject> details = new List<GameObject>();

        /// <summary>
        /// 性格詳細項目：初期化
        /// </summary>
        public void SetData(PlayerGuardianInfo data, bool isFriend)
        {
            TypeName.text = data.PersonalNameRP.Value;
            Shadow.text = data.PersonalNameRP.Value;
            DetailText.text = data.PersonalityBonus.explain;

            // For helpers and friends, no cells are built and no subscription is made, so
            // UpdateView never runs.
            if (data.isHelper || isFriend)     // フレンドの場合矢印ボタンを非表示にする
            {
                Arrow.SetActive(false);
                MessageBack.SetActive(false);
            }
            else
            {
                // The current personality is excluded, so N bonuses produce N-1 cells.
                var personalityBonuc = DATAPOOL.ROOT.Personalitybonus.Values
                    .Where(x => !(x.ID == data.PersonalId))
                    .ToArray();
                foreach (Datapool.Staticdata.Personalitybonus item in personalityBonuc)
                {
                    DetailTypeCell cell = layoutContants.Add(resTypeCell).GetComponent<DetailTypeCell>();
                    cell.SetData(item, data);
                    types.Add(cell);
                }

                // Each step of the chain waits on the previous one. The whole chain is tied to
                // this object's lifetime through AddTo.
                types.Select(x => x.onClickAsObservable())
                    .Merge()
                    .SelectMany(cell => SingletonBase<ScreenManager>.Instance.ShowDialog(resPersonalChangeDialog, new PersonalChangeDialogInfo(data, cell.PBonus)))
                    .SelectMany(go => go.GetComponent<PersonalChangeDialog>().onClickButton())
                    .SelectMany(id => ObservableJRpc.GuardianPersonal(data.uniqueId, id))
                    .Subscribe(gd =>
                    {
                        UpdateView(gd);
                    }).AddTo(gameObject);
            }
        }

        /// <summary>
        /// ダイアログ選択終了時、Viewの更新
        /// </summary>
        private void UpdateView(PlayerGuardianInfo pInfo)
        {
            // Header text comes from the new personality returned by the server.
            var personalInfo = DATAPOOL.ROOT.Personalitybonus.findById(pInfo.PersonalId);
            TypeName.text = personalInfo.name;
            Shadow.text = personalInfo.name;
            DetailText.text = personalInfo.explain;

            // Every cell is refilled, in the same excluding order, up to types.Count.
            var personalityBonuc = DATAPOOL.ROOT.Personalitybonus.Values
                .Where(x => !(x.ID == pInfo.PersonalId))
                .ToArray()
                .Indexed()
                .Where(t => t.Index < types.Count);
            // Example: bonuses A, B, C and D with B current give cells A, C and D. After switching
            // to D, the same three cells show A, B and C.
            foreach (var item in personalityBonuc)
            {
                types[item.Index].SetData(item.Element, pInfo);
            }
        }
    }
}
