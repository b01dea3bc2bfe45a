/*
 * Drives one quest icon on the map after QuestIconGenerator has filled its public fields. Appear
 * fades the image in, then enables the button and animator and starts two subscriptions that live
 * as long as the GameObject. The first is a tap pipeline that validates the quest through
 * OrderReceiveCheck before calling AdventureStart. The second is a poll every three frames that
 * tells Observer whether the icon is inside the scroll viewport.
 */
using System;
using ScreenManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Codex
{
	/// <summary>
	/// お使いのマップに依存した情報の格納と、
	/// クエストアイコンの表示非表示を管理するクラス
	/// </summary>
	public class QuestIconInfo : MonoBehaviour
    {
        /// <summary>
        /// Number of received quests at which a new quest can no longer be taken.
        /// </summary>
        const int QUEST_RECEIVE_LIMIT = 20;//受注可能クエスト上限

        // マップ依存情報。QuestIconGeneratorにて設定される。
        public int OtukaiId;
        public int QuestId;
        public int PosX;
        public int PosY;
        public UnityEngine.UI.Image IconImage;
        public IMapScreen MapScreenInterface;

        /// <summary>
        /// Viewport rectangle used by the visibility poll; only writable from outside.
        /// </summary>
        public RectTransform MapScrollRect
        {
            private get;set;
        }

        public IConVisibleObserver Observer
        {
            private get; set;
        } //表示非表示の観測者

        [SerializeField] UnityEngine.UI.Button button;

        public IEnumerator Appear()
        {
            // The image is enabled but transparent, so LeanTween can raise alpha from 0 to 1 over
            // MapIconAppearanceTime.
            IconImage.enabled = true;
            IconImage.color = new Color(1f, 1f, 1f, 0); //alpha0で見た目表示だけ初期化
            LeanTween.alpha(IconImage.rectTransform, 1f, MapImageResourceLoader.MapIconAppearanceTime).setEase(LeanTweenType.easeOutCirc);

            //アイコン登場アニメーションをここで
            yield return new WaitForSeconds(MapImageResourceLoader.MapIconAppearanceTime);

            // Button and Animator are enabled only after the fade wait.
            button.enabled = true;
            IconImage.gameObject.GetComponent<Animator>().enabled = true;
            // FirstOrDefault completes after one click and SelectMany runs the check. On error,
            // CatchIgnore shows a dialog and completes, and Repeat then resubscribes so the next
            // click is handled again. A passing check starts the adventure and advances the
            // tutorial.
            button.OnClickAsObservable()
                .FirstOrDefault()
                .SelectMany(_ => OrderReceiveCheck(this.QuestId))
                .CatchIgnore((Exception ex) =>
                {
                    // The dialog prefab is loaded on each error, and it shows the exception
                    // message, such as the codes thrown by OrderReceiveCheck.
                    var errorPrefab = Resources.Load<GameObject>("Screen/Common/ConnectionErrorDialog");
                    SingletonBase<ScreenManager>.Instance.HideConnecting();
                    SingletonBase<ScreenManager>.Instance.ShowDialog(errorPrefab, new ConnectionErrorDialogParams(ex.Message))
                        .SelectMany(error => error.GetComponent<ConnectionErrorDialog>().SetDialogObservable())
                        .StartAsCoroutine();
                })
                .Repeat()
                .Subscribe(_ =>
                {
                    if (MapScreenInterface != null)
                    {
                        MapScreenInterface.AdventureStart(this.QuestId, this.OtukaiId);
                    }

                    if (SingletonBase<TutorialController>.Instance.isTutorial())
                        SingletonBase<TutorialController>.Instance.NextShow();
                })
                .AddTo(gameObject);

            var rc = IconImage.GetComponent<RectTransform>();
            // Every 3 frames the icon's world position is converted to a screen point and tested
            // against MapScrollRect. Observer is called on every poll, not only when the result
            // changes.
            Observable.IntervalFrame(3).Subscribe(_ =>
            {
                if (Observer != null)
                {
                    var ip2 = UnityEngine.RectTransformUtility.WorldToScreenPoint(ScreenBase.GetDefaultCamera(), rc.position);
                    if (UnityEngine.RectTransformUtility.RectangleContainsScreenPoint(MapScrollRect, ip2, ScreenBase.GetDefaultCamera()))
                    {
                        //キャラ表示処理イベントを受け取ったら、そのフレームか次フレームで表示処理が始まる予定
                        Observer.OnBecameIConVisible();
                    }
                    else
                    {
                        Observer.OnBecameIConInvisible();
                    }
                }
            }).AddTo(gameObject);
        }

        //クエスト受注上限&受注済みチェック
        private IObservable<Unit> OrderReceiveCheck(int questId)
        {
            // Runs the schedule check first, then the received-quest limit.
            var questSd = DatapoolFinderEx.findById<Datapool.Staticdata.Questlist, int>(DATAPOOL.ROOT.Questlist, questId);
            if (questSd.type == 3 && !UnlockConditionChecker.IsActiveQuest(questSd))
            {
                // An event quest that is out of its period removes its own icon and fails with
                // "rc_period_out".
                Destroy(gameObject);
                return Observable.Throw<Unit>(new System.Exception("rc_period_out"));
            }

            //受注上限チェック
            if (DATAPOOL.ROOT.questReceives.quests == null) return Observable.ReturnUnit();
            var isReceiveQuest = DATAPOOL.ROOT.questReceives.quests.Any(x => x.ID == questId);
            // A quest that is already received passes even at the limit. With 20 received, tapping
            // one of them passes, but tapping any other fails with "rc_receive_quest_max".
            if (isReceiveQuest) return Observable.ReturnUnit();
            if (DATAPOOL.ROOT.questReceives.quests.Count >= QUEST_RECEIVE_LIMIT)
            {
                return Observable.Throw<Unit>(new System.Exception("rc_receive_quest_max"));
            }
            return Observable.ReturnUnit();
        }
        
	}
}
