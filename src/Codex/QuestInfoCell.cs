/*
 * Shows one received quest as a scroll cell. UpdateQuestInfo stores the quest data and MapScreen,
 * then fills the title, purpose and progress texts from the first uncleared errand. Start wires
 * the tap button to open the detail dialog with the stored data and to run parent.UpdateMapView
 * once that dialog is destroyed. UpdateQuestInfo must therefore run before the cell is tapped.
 */
using Codex.Quest;
using ScreenManagement;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.ScreenManagement;

namespace Codex
{
    /// <summary>
    /// 受注中クエスト単体のスクロールセル
    /// </summary>
    public class QuestInfoCell : MonoBehaviour
    {
        [SerializeField] Text ProgressTarget;
        [SerializeField] Text ProgressCurrent;
        [SerializeField] Text ProgressTotal;

        [SerializeField] Text QuestTitle;
        [SerializeField] Text QuestPurpose;

        [SerializeField] Button TapEvent;

        Codex.Quest.QuestReceiveInfo questData;

        [SerializeField] GameObject resDetaiDialog;

        MapScreen parent;

        void Start()
        {
            // Click opens the dialog, and the dialog's destruction starts UpdateMapView; every
            // subscription is tied to this cell and ends with it.
            TapEvent.OnClickAsObservable().Subscribe(_ => {
                SingletonBase<ScreenManager>.Instance.ShowDialog(resDetaiDialog, questData).Subscribe(dialog =>
                {
                    dialog.GetComponent<QuestDetailDialog>().DestroyAsObservable()
                        .SelectMany(__ => Observable.FromCoroutine(() => parent.UpdateMapView()))
                        .Subscribe()
                        .AddTo(gameObject);
                }).AddTo(gameObject);
                }).AddTo(gameObject);
        }
        
        //マスタファイルを見てターゲット文字を決めるよ
        string GetOtukaiTargetName(Datapool.Staticdata.Otukailist otukaiSd)
        {
            // Stays empty when no record matches or clear_type is not 3, 4 or 5.
            string TargetValue = string.Empty;
            switch (otukaiSd.clear_type)
            {
                case 3: //needItem
                    // Case 3 reads the quest item whose ID is prog_target_id.
                    var iGetSd = DatapoolFinderEx.findById<Datapool.Staticdata.Questitem, int>(DATAPOOL.ROOT.Questitem, otukaiSd.prog_target_id);
                    if (iGetSd != null) TargetValue = iGetSd.name; break;
                case 4: //gd
                    // Case 4 scans all guardian entries for one whose q_gd_id equals
                    // prog_target_id; the inner break leaves the foreach, so the first match wins.
                    var gsd = DATAPOOL.ROOT.Enemy_guardian.Keys;
                    foreach (var id in gsd) {
                        var enSd = DATAPOOL.ROOT.Enemy_guardian[id];
                        if (enSd.q_gd_id == otukaiSd.prog_target_id) { TargetValue = enSd.name; break; };
                    } break;
                case 5: //Pgd
                    // Case 5 reads the player guardian whose ID is prog_target_id.
                    var pgSd = DatapoolFinder.findbyID(DATAPOOL.ROOT.Player_guardian, otukaiSd.prog_target_id);
                    if (pgSd != null) TargetValue = pgSd.name; break;
            }
            return TargetValue;
        }

        public void UpdateQuestInfo(Codex.Quest.QuestReceiveInfo questInfo, Datapool.Staticdata.Questlist quest, MapScreen screen)
        {
            questData = questInfo;
            parent = screen;
            // Texts are cleared first so a reused cell shows nothing stale if the method returns
            // early.
            ProgressTarget.text = string.Empty;
            ProgressCurrent.text = string.Empty;
            ProgressTotal.text = string.Empty;
            QuestTitle.text = string.Empty;
            QuestPurpose.text = string.Empty;
            // The first errand with isClear false, in list order, drives the display.
            var questOtukai = questInfo.OtukaiList().FirstOrDefault(x => x.isClear == false);
            // questData and parent are already set, so a cell left blank here still opens its
            // dialog.
            if (questOtukai == null || quest == null) return; //なければ抜ける

            var otukaiSd = questOtukai.sdata;
            QuestTitle.text = quest.name;
            QuestPurpose.text = otukaiSd.name;
            // Only clear types 3, 4 and 5 show progress, e.g. itemNumStr "2" with prog_goal 5
            // shows "2" beside "/5".
            switch (otukaiSd.clear_type)
            {
                case 3:
                case 4:
                case 5:
                    ProgressTarget.text = GetOtukaiTargetName(otukaiSd);
                    ProgressCurrent.text = questOtukai.itemNumStr;
                    ProgressTotal.text = "/" + otukaiSd.prog_goal;
                    break;

                default:
                    ProgressTarget.text = string.Empty;
                    ProgressCurrent.text = string.Empty;
                    ProgressTotal.text = string.Empty;
                    break;
            }
        }
    }
}
