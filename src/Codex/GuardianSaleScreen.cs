/*
 * Lets the player pick up to 20 guardians to sell and hands them to a confirmation dialog. Tapping
 * a list cell toggles its entry in ListCellManager.guardianSaleChecked, a reactive dictionary
 * keyed by guardian info whose value holds the cell index and a 1-based selection number.
 * Subscribers on that dictionary do the rest of the work. Count changes switch the buttons and
 * cell selectability, and removals close the gap in the numbering. The decide button sends the
 * selected keys to the dialog, and a completed sale clears the selection and refreshes the list.
 */
using System;
using UnityEngine;
using System.Collections;
using UniRx;
using System.Linq;
using Unity.Linq;
using UnityEngine.UI;

namespace Codex
{
    /// <summary>
    /// 守護獣売却画面
    /// </summary>
    public class GuardianSaleScreen : ScreenBase
    {
        [SerializeField]
        GameObject guardianListPrefab;    //守護獣リスト表示UIプレハブ
        GuardianListCommon guardianList;    //守護獣リスト表示UIオブジェクト
        [SerializeField]
        Button resetButton;                //選択リセットボタン
        [SerializeField]
        Button decideButton;                //決定ボタン
        [SerializeField]
        GameObject saleCheckDialogRes;    //売却確認ダイアログプレハブ
        [SerializeField]
        GameObject listPos;                //守護獣リスト出力位置

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            //守護獣リスト作成
            GameObject listObj = listPos.Add(guardianListPrefab, TransformCloneType.KeepOriginal, true);
            guardianList = listObj.GetComponent<GuardianListCommon>();
            //リストセルタップ時の処理設定
            guardianList.OnClickAsObservable().Subscribe(cell =>
            {
                //リスト内のセル数取得
                int i;
                // A cell already in the dictionary is deselected. Removing it fires the
                // ObserveRemove subscriber below during the Remove call, and that subscriber
                // renumbers the remaining selections before the debug loop runs.
                if (ListCellManager.guardianSaleChecked.ContainsKey(cell.GuardianInfo))
                {
                    cell.unsetSelectionIcon();	//選択を解除
                    i = ListCellManager.guardianSaleChecked[cell.GuardianInfo][1];//選択されていた通し番号を保存(中抜け回避用)
                    ListCellManager.guardianSaleChecked.Remove(cell.GuardianInfo);
                }
                else
                {
                    // The next number is the current count plus one. With 3 guardians selected, a
                    // tap gives number 4. Once 20 are selected, the 21st tap computes 21 and
                    // nothing is added.
                    i = ListCellManager.guardianSaleChecked.Count + 1;	//通し番号
                    if (i <= 20)
                    {
                        cell.setSelectionIcon(i);	//売却対象であることを示すアイコンを表示
                        // Value[0] is the cell index and Value[1] is the selection number shown on
                        // the icon. The removal handler edits Value[1] in place inside this same
                        // array.
                        ListCellManager.guardianSaleChecked.Add(cell.GuardianInfo, new int[] { cell.cellIndex, i });	//リストに守護獣情報と、登録時の通し番号を保存
                    }
                }
                //守護獣情報リスト表示※確認用
                foreach (var dicCell in ListCellManager.guardianSaleChecked)
                {
                    CodexUtil.DLog(("DicKey:" + dicCell.Key.uniqueId + ": CellIndex:" + dicCell.Value[0] + ": Num:" + dicCell.Value[1]).BI());
                }
            }).AddTo(this);
            yield return guardianList.CreateScreenAsync(true, 999).StartAsCoroutine();
            //選択数に応じてボタン有効・無効を切替
            ListCellManager.guardianSaleChecked.ObserveCountChanged().Subscribe(count =>
            {
                // Runs on every count change, including the drop to zero caused by Clear. With
                // nothing selected, both buttons are disabled and every cell is selectable again.
                if (count == 0)
                {
                    decideButton.interactable = false;
                    resetButton.interactable = false;
                    guardianList.SetAllCellSelectableState(true);
                }
                else if (count >= 20)
                {
                    // At 20 selections every cell is made unselectable, so no more can be tapped.
                    // The buttons keep the enabled state set at lower counts.
                    guardianList.SetAllCellSelectableState(false);
                }
                else
                {
                    decideButton.interactable = true;
                    resetButton.interactable = true;
                    guardianList.SetAllCellSelectableState(true);
                }
            }).AddTo(this);

            //リストからアイテム削除時イベント
            ListCellManager.guardianSaleChecked.ObserveRemove()
                .Subscribe(cell =>
                {
                    // Every selection numbered above the removed one moves down by one. For
                    // example, with numbers 1, 2 and 3, removing 1 leaves the others as 1 and 2.
                    // This keeps the sequence contiguous for the next count-plus-one number.
                    int selectionId = cell.Value[1];
                    if (ListCellManager.guardianSaleChecked.Count > 0)
                    {
                        ListCellManager.guardianSaleChecked.ForEach(dicCell =>
                        {
                            if (selectionId < dicCell.Value[1])
                            {
                                var calcNum = dicCell.Value[1] - 1;
                                dicCell.Value[1] = calcNum;
                            }
                        });
                        // Redraws the icons from the renumbered dictionary. This is skipped when
                        // the last entry was removed, because the count subscriber has already
                        // handled the empty state.
                        guardianList.SetSelectionIcon();
                    }
                }
            ).AddTo(this);

            //キャンセルボタン押下時イベント
            resetButton.OnClickAsObservable().Subscribe(_ =>
            {
                // Clear raises a reset rather than per-item removals, so the icons are removed
                // here directly instead of through the renumbering handler.
                guardianList.UnSetSelectionIcon();    //選択アイコンをすべて解除
                ListCellManager.guardianSaleChecked.Clear();    //キャッシュをクリア
            }).AddTo(this);

            //売却決定ボタン押下時イベント(ダイアログ表示)
            decideButton.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1))
                .SelectMany(_ => ScreenManager.Instance.ShowDialog(saleCheckDialogRes))
                .Select(go => go.GetComponent<GuardianSaleCheckDialog>())
                .SelectMany(dialog =>
                {
                    // The dialog receives an array of the dictionary's keys. Their order follows
                    // the dictionary's enumeration, not the selection numbers.
                    var ary = ListCellManager.guardianSaleChecked.Keys.Select(cell => cell).ToArray();
                    dialog.setSaleGuardians(ary);    //売却対象をダイアログに設定
                    return dialog.SaledIdsAsObservable();    //売却完了時イベントをバインド
                })
                .RepeatUntilDestroy(this)    //ダイアログから何か返されるたびIObservableを作り直す
                .Subscribe(onSaleComplete).AddTo(this);
        }

        public override System.Collections.IEnumerator InitialRequestData()
        {
            // Nothing to do.
            yield break;
        }

        /// <summary>
        /// 売却成功時の処理
        /// </summary>
        /// <param name="saleList">売却したIDの配列</param>
        void onSaleComplete(string[] saleList)
        {
            // Clears icons and selections as the reset button does, reloads the list so it
            // reflects the sale, and makes every cell selectable again.
            guardianList.UnSetSelectionIcon();
            ListCellManager.guardianSaleChecked.Clear();
            guardianList.UpdateListView();
            guardianList.SetAllCellSelectableState(true);
        }

        /// <summary>
        /// Raises the screen visible event.
        /// </summary>
        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            // Refreshes the list each time the screen is about to appear.
            guardianList.UpdateListView();
        }
    }
}
