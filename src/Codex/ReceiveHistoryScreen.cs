/*
 * Lists the present receive history. Before initialization it waits for three sprite sheets and
 * the present list request together. It then reads the history from the present box pool, loads
 * the sprite sheets those entries name, and adds one PresentCell per entry. The present button
 * calls SetNextScreenRemoveHistory with 58.
 */
using Codex.Home;
using static DATAPOOL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class ReceiveHistoryScreen : ScreenBase
    {
        // 1獲得アイテムのオブジェクト
        [SerializeField]
        private GameObject presentCell;
        [SerializeField]
        private GameObject scrollContainer;
        [SerializeField]
        private Button presentButton;
        [SerializeField]
        private Text NotGift;
        List<GameObject> StageObjectList = new List<GameObject>();

        protected override IEnumerator
        BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // スプライトシートの読み込み
            IObservable<Unit> sheet1 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.TAPPARTS, this);
            IObservable<Unit> sheet2 = SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.HOME, this);
            IObservable<Unit> sheet4 = SpriteLoader.LoadSpriteSheet("NormalItem", this);
            // 贈答品情報受信
            IObservable<Unit> present_lists      = ObservableJRpc.GetPresentList().AsUnitObservable();

            // 送信
            yield return Observable
              .WhenAll(sheet1, sheet2, sheet4, present_lists)
              .StartAsCoroutine();

            // The history is converted to an array so that historys[i] can be indexed in step with
            // the raw history entries below.
            HomeExtraData[] historys = DATAPOOL.ROOT.presentbox_enum.HistoryArray().ToArray();
            
            // 何かしらのプレゼントがある
            if(DATAPOOL.ROOT.presentbox_enum.history != null)
            {

                // Cells are created only after every sheet named by the entries' Tpsheet has
                // finished loading.
                yield return SpriteLoader
                    .LoadSpriteSheets(historys.Select(r=>r.Tpsheet()), this)
                    .StartAsCoroutine();

                // The loop runs over the raw history length and pairs each raw entry with the
                // HomeExtraData at the same index.
                for (int i = 0; i < DATAPOOL.ROOT.presentbox_enum.history.Length; i++)
                {
                    PresentCell cell = scrollContainer.Add(presentCell).GetComponent<PresentCell>();
                    cell.SetParam(historys[i], DATAPOOL.ROOT.presentbox_enum.history[i]);
                }
            }
        
            // 戻るボタンを押すと前ページへ戻る
            this.presentButton
            .OnClickAsObservable()
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.SetNextScreenRemoveHistory(58))
            .Subscribe()
            .AddTo(this.gameObject)
            ;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
    }

}
