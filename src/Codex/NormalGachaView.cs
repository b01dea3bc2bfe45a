/*
 * Shows one gacha banner with its featured guardians, letting the player browse them and reach the
 * draw, detail and rate buttons. CreateView must run first: it sets data, builds the guardians
 * list, loads the banner and time text, then calls SetUpButton and Subscribe. Arrow buttons,
 * horizontal drags and the AutoScroll coroutine all change the shared currentIndex through
 * moveValue. moveValue wraps the index and tells ParentScreen to switch camera, and a per-frame
 * watch on currentIndex redraws the panel through CreateParamView. Draw clicks are exposed as one
 * merged stream, and GachaResultTweenParameter is a separate serializable holder of tween
 * settings.
 */
using Codex.GachaCore;
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Datapool;
using Datapool.Data;
using Datapool.Staticdata;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Codex.Title;
using Unity.Linq;
using UnityEngine.EventSystems;
using UniRx.Triggers;
namespace Codex
{
    public class NormalGachaView : Object2D, IGachaCell
    {
        //　オートスクロールする時間設定
        const int AUTO_SCROLL_TIME = 5;

        //　初期化
        //　ガチャガーディアン
        [SerializeField] RawImage GuardianImage;
        //　属性
        [SerializeField] Image Element;
        //　EX属性
        [SerializeField] Image AbilityElement;
        //　スキルアイコン
        [SerializeField] Image[] PassiveIcons;
        //　バナー
        [SerializeField] Image Banner;

        //　ガーディアン名
        [SerializeField] Text GuardianName;
        //　レベルキャップ
        [SerializeField] Text GuardianLv;
        //　EX能力
        [SerializeField] Text AbilityName;
        //　EX能力試験
        [SerializeField] Text AbilityFlaver;
        /// <summary>
        /// Only one of AbilityFlaver and AbilityFlaver_en is shown, chosen by
        /// ApplicationManager.IsJpApp in CreateParamView.
        /// </summary>
        [SerializeField] Text AbilityFlaver_en;

        //　パッシブ能力名
        [SerializeField] Text[] PassiveName;
        //　期間
        [SerializeField] Text LimitTime;
        //　CV
        [SerializeField] Text CvName;
        //　レアリティ表示親
        [SerializeField] GameObject Rarity;
        //　星
        [SerializeField] GameObject Star;
        /// <summary>
        /// Passed to ShowDialog together with the detail page URL when DetailButton is clicked.
        /// </summary>
        [SerializeField] GameObject detailDialog;
        //　Button
        //　詳細
        [SerializeField] Button DetailButton;
        //　排出比
        [SerializeField] Button RatioButton;
        //　性能
        [SerializeField] Button GuardianDetailButton;
        //　右移動
        [SerializeField] Button RightButton;
        //　左移動
        [SerializeField] Button LeftButton;

        //　ガチャを引くボタン
        [SerializeField] GachaButton[] GachaButtons;
        /// <summary>
        /// Handed to each GachaButton through SetData in SetUpButton.
        /// </summary>
        [SerializeField] GachaBalloonController GachaBalloon;

        //　このクラスのもつデータ
        GachaData data;
        //　表示されているガーディアンのリスト
        List<PlayerGuardianInfo> guardians = new List<PlayerGuardianInfo>();
        //　現在のインデックス
        IntReactiveProperty currentIndex = new IntReactiveProperty(0);

        //　管理してくれるクラスへの参照
        public GachaScreen ParentScreen;
        //　画面左右の命名
        public int ViewIndex;

        /// <summary>
        /// casheTime keeps the countdown's reset value (duration * 60). updateTime holds the frames
        /// left, and the arrow buttons reset it so a manual move postpones the next automatic step.
        /// </summary>
        int casheTime;
        int updateTime;

        /// <summary>
        /// Set on begin-drag and compared with the end-drag position; only its x component is used.
        /// </summary>
        Vector2 dragStartPos;
        /// <summary>
        /// 表示させるものを決められる
        /// </summary>
        /// <returns> IEmumator </returns>
        public IEnumerator CreateView(GachaData _data)
        {
            //　データを渡して、
            data = _data;
            // Below, featured_guardian ids of 0 are dropped as empty slots. Each remaining id is
            // looked up, replaced by what GetEvolGuardian returns, and wrapped as a
            // PlayerGuardianInfo, so the list order follows featured_guardian.
            CodexUtil.DLog($"NormalGacha{ data.group.gacha_group_title }");

            //　文字情報を整理して
            guardians = data.group.featured_guardian
                            .Where(id => id != 0)
                            .Select(id => DatapoolFinderEx.findById<Player_guardian, int>(DATAPOOL.ROOT.Player_guardian, id))
                            .Select(sd => sd.GetEvolGuardian())
                            .Select(sd => new PlayerGuardianInfo(new GachaGd_t(sd.ID)))
                            .ToList();
          
            //　バナーを設定して
            string path = BannerInfoExtension.GetBannerImageDirectoryPath(1);
            // The coroutine waits here until the banner sprite has loaded and been assigned, so
            // time text and buttons are set up only afterwards.
            yield return AssetLoader.loadSprite(path + data.group.gacha_banner_main)
                .StartAsCoroutine(sp => Banner.sprite = sp);


            //　残り時間のやりとり
            var timeData = DatapoolFinderEx.findById<Timemanagement, int>(DATAPOOL.ROOT.Timemanagement, data.group.tm_id);
            // When no Timemanagement record matches tm_id, LimitTime's enabled state and text are
            // left untouched.
            if (timeData != null)
            {
                //　対象のコンポーネントが入ってるのでこれで表示非表示をやる
                LimitTime.enabled = true;
                //　タイムマネジメントの条件が非表示の場合に表示はしない
                if (data.group.tm_disp_type == 1)
                {
                    //　ガチャに戻る　
                    LimitTime.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_35);
                }
                else
                {
                    // Any tm_disp_type other than 1 shows the end time produced by
                    // GetEndTimeString(false).
                    LimitTime.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.QUEST_DETAIL_A_03, timeData.GetEndTimeString(false));
                }
            }
            //　Groupが持っている情報から表示を行う
            SetUpButton();

            //　ここでボタン系の表示を制御する
            Subscribe();
            //　時間である程度スクロールさせる
            AutoScroll(AUTO_SCROLL_TIME).ToObservable().Subscribe().AddTo(gameObject);

            yield break;
        }

        /// <summary>
        /// Fills the detail panel for guardians[index]; with an empty or null list it returns
        /// without changing anything.
        /// </summary>
        public void CreateParamView(int index)
        {
            if (guardians.NullOrEmpty())
                return;

            // The index is not range-checked here; moveValue keeps it within 0..Count-1.
            var guardian = guardians[index];

            Element.sprite = guardian.elementSprite();
            GuardianName.text = guardian.Name;
            GuardianLv.text = TextLocalize.CreateText
            (
                CONSTPARAM.Screen_text.ENUM_ID.GACHA_A_24, guardian.LevelCap
            );

            //　★の表示をする
            //　一度全部消してから行う    
            Rarity.Children().Destroy(false);
            //　☆を入れる
            int starCount = (guardian.Rarity == 5) ? 5 : guardian.Rarity - 1;
            // Star count example: Rarity 5 gives 5 stars, Rarity 4 gives 3, Rarity 3 gives 2.
            for (var i = 0; i < starCount; i++)
            {
                // Add clones the Star object as a new child of Rarity, which is why the old
                // children are destroyed first.
                Rarity.Add(Star);
            }

            //　EX技を整理する
            var EXabi = guardian.ExAbility;
            AbilityElement.sprite = EXabi.ActionSprite();
            AbilityName.text = EXabi.name;
            //　表示して良いものが違う
            AbilityFlaver.gameObject.SetActive(false);
            AbilityFlaver_en.gameObject.SetActive(false);

            if (ApplicationManager.IsJpApp)
            {
                AbilityFlaver.text = EXabi.description;
                AbilityFlaver.gameObject.SetActive(true);
            }
            else
            {
                AbilityFlaver_en.text = EXabi.description;
                AbilityFlaver_en.gameObject.SetActive(true);
            }

            //　パッシブ2人と聖杯スロットが居る
            for (var i = 0; i < 3; i++)
            {
                // All three slots are hidden first, so a guardian with fewer passives doesn't keep
                // the previous guardian's icons and names.
                PassiveIcons[i].enabled = false;
                PassiveName[i].enabled = false;
            }
            //　順番に並べていく
            foreach (var ability in guardian.PsvAbility().Indexed())
            {
                // The slot index is the passive's position in PsvAbility's order.
                PassiveIcons[ability.Index].enabled = true;
                PassiveName[ability.Index].enabled = true;
                PassiveIcons[ability.Index].sprite = ability.Element.BuffIconSprite();
                PassiveName[ability.Index].text = ability.Element.name;
            }

            //　CVに関しては表示しない
            CvName.gameObject.Parent().SetActive(false);
        }

        /// <summary>
        /// Merges every draw button's click stream into one stream of GachaData.
        /// </summary>
        public IObservable<GachaData> OnClickGachaButtonAsObservable()
        {
            return GachaButtons
                    .Select(b => b.OnClickAsObservable())
                    .Merge();
        }

        void moveValue(bool isRight)
        {
            //　右に動かす
            if (isRight)
            {
                // Wrap example with 3 guardians: index 2 becomes 3, which equals Count, so it
                // resets to 0; going left from 0 gives -1, which becomes 2. The per-frame watch in
                // Subscribe only sees the corrected value.
                currentIndex.Value++;
                if (guardians.Count == currentIndex.Value)
                    currentIndex.Value = 0;
            }
            //　左に動かす
            else
            {
                currentIndex.Value--;
                if (currentIndex.Value < 0)
                    currentIndex.Value = guardians.Count - 1;
            }

            // ParentScreen must be assigned before any move happens.
            ParentScreen.GGCameraChange(currentIndex.Value, ViewIndex);
        }

        public int GetCurrentIndex()
        {
            return currentIndex.Value;
        }

        /// <summary>
        /// Runs until this component is destroyed. After every duration * 60 + 1 frames it steps
        /// right. While the GameObject is inactive the step is skipped, but the countdown is still
        /// reset.
        /// </summary>
        IEnumerator AutoScroll(int duration)
        {

            casheTime = updateTime = duration * 60;

            while (this != null)
            {

                updateTime--;

                if (updateTime < 0)
                {
                    if (gameObject.activeSelf)
                    {
                        moveValue(true);
                    }

                    updateTime = casheTime;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Picks the single-draw title by the consume_type allowed for data.state. A state not
        /// listed leaves it null, which logs an error and configures no buttons.
        /// </summary>
        void SetUpButton()
        {
            Gacha_title singleTitle = null;
            Gacha_title multipleTitle = null;

            switch (data.state)
            {
                case GACHA_STATE.NORMAL:
                    //　引けるのは、スキチケ、ガチャ連チケ、
                    singleTitle = data.titles
                        .FirstOrDefault(x => x.consume_type == DevilCard.ENUM_ID.TICKET || x.consume_type == DevilCard.ENUM_ID.TICKET_GACHA);
                    break;
                case GACHA_STATE.DAILY:
                    //　引けるのは、初回天井解放中ガチャ
                    singleTitle = data.titles
                        .FirstOrDefault(x => x.consume_type == DevilCard.ENUM_ID.STONE_DAILY);
                    break;
                case GACHA_STATE.TICKET:
                    //　引けるのは、ガチャ特化チケ
                    singleTitle = data.titles
                        .FirstOrDefault(x => x.consume_type == DevilCard.ENUM_ID.GOLD_TICKET);
                    break;
            }

            //　どのステートでもsingle引けるのは必ずある
            if (singleTitle is null)
            {
                // Returning here also leaves GachaButtons[1] without data.
                CodexUtil.ELog($"singleTitle is Null [group] {data.group}. [state] {data.state}");
                return;
            }

            GachaButtons[0].SetData(singleTitle, data.group, GachaBalloon);

            // Any title with bulkdraw other than 1 counts as the multi-draw; if none exists, the
            // second button gets no data.
            multipleTitle = data.titles
                            .FirstOrDefault(x => x.bulkdraw != 1);

            //　マルチが引けなかった場合は表示しない
            if (!(multipleTitle is null))
            {
                GachaButtons[1].SetData(multipleTitle, data.group, GachaBalloon);
            }
        }

        /// <summary>
        /// Wires every button and the drag trigger, each subscription disposed with this
        /// gameObject. The detail-stats button opens GuardianDetail for a fresh PlayerGuardianInfo
        /// built from the current guardian's ID.
        /// </summary>
        void Subscribe()
        {
            //　性能ボタン
            GuardianDetailButton.OnClickAsObservable()
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.SetNextScreen((int)ScreenId.GuardianDetail, new GuardianDetailScreen.GuardianDetailSetting(new PlayerGuardianInfo(new GachaGd_t(guardians[currentIndex.Value].ID)), friend: true)))
                .Do(_ => CodexUtil.DLog(guardians[currentIndex.Value].Name))
                .Subscribe()
                .AddTo(gameObject);

            //　詳細ボタン
            DetailButton.OnClickAsObservable()
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog(detailDialog, DatapoolApi.GACHA_DETAIL_URL + data.group.detail_html, isScaleTween: false))
                .Subscribe()
                .AddTo(gameObject);

            //　払い出し比ボタン
            if (!ApplicationManager.IsJpApp)
            {
                // The button is only hidden; the click subscription below is still made.
                RatioButton.gameObject.SetActive(false);
            }
            RatioButton.OnClickAsObservable()
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog("GachaRarityDialog", data.group.ID, false))
                .Subscribe()
                .AddTo(gameObject);


            RightButton.OnClickAsObservable().Subscribe(_ =>
            {
                // Resetting the countdown keeps AutoScroll from stepping again right after a
                // manual move.
                updateTime = casheTime;
                moveValue(true);
            })
            .AddTo(gameObject);
            LeftButton.OnClickAsObservable().Subscribe(_ =>
            {
                updateTime = casheTime;
                moveValue(false);
            })
            .AddTo(gameObject);

            // Polls the value every frame and emits the starting value, so the first guardian is
            // drawn right after CreateView. The arrows are hidden when there is one guardian or
            // none.
            currentIndex.ObserveEveryValueChanged(x => x.Value)
                        .Subscribe(index =>
                        {
                            CreateParamView(index);
                            RightButton.gameObject.SetActive(guardians.Count > 1);
                            LeftButton.gameObject.SetActive(guardians.Count > 1);
                        })
                        .AddTo(gameObject);

            //　ドラッグで移動できるようにしておく
            var trigger = GuardianImage.gameObject.SafeAddComponent<ObservableEventTrigger>();

            // ThrottleFirst ignores further drag events within 100 ms of the first one.
            trigger.OnBeginDragAsObservable().ThrottleFirst(System.TimeSpan.FromMilliseconds(100))
                .Subscribe(value =>
                {
                    dragStartPos = value.position;
                })
                .AddTo(gameObject);

            trigger.OnEndDragAsObservable().ThrottleFirst(System.TimeSpan.FromMilliseconds(100))
                .Subscribe(value =>
                {
                    // Dragging left (negative difference) moves to the previous guardian and
                    // dragging right to the next; zero movement does nothing.
                    var difference = value.position.x - dragStartPos.x;

                    //　左端にスルー
                    if (difference < 0f)
                    {
                        moveValue(false);
                    }
                    //　右スルー
                    else if (difference > 0f)
                    {
                        moveValue(true);
                    }
                })
                .AddTo(gameObject);

        }

        /// <summary>
        /// Only the Button components are disabled, so the buttons stay visible but stop reacting
        /// to clicks.
        /// </summary>
        public void SetActiveGachaButtons(bool enable = true)
        {
            GachaButtons.Select(x => x.GetComponent<Button>())
                        .ForEach(b => b.enabled = enable);

            SetActiveInfomationButtons(enable);
        }

        public void SetActiveInfomationButtons(bool enable = true)
        {
            DetailButton.enabled = enable;
            RatioButton.enabled = enable;
        }

        /// <summary>
        /// Clears the banner sprite and the image references before the base class's OnDestroy
        /// runs.
        /// </summary>
        protected override void OnDestroy()
        {
            if (Banner != null) Banner.sprite = null;
            GuardianImage = null;
            Banner = Element = AbilityElement = null;
            if (PassiveIcons != null)
            {
                for (var i = 0; i < PassiveIcons.Length; i++)
                    PassiveIcons[i] = null;
                PassiveIcons = null;
            }
            base.OnDestroy();
        }

    }
    /// <summary>
    /// Plain serializable field set, editable in the Inspector, describing a tween's duration,
    /// target vector, alpha, rotation and LeanTween easing type.
    /// </summary>
    [System.Serializable]
    public class GachaResultTweenParameter
    {
        public float time;
        public Vector3 toVector;
        public float toAlpha;
        public float toRotate;
        public LeanTweenType easeType;
    }
}
