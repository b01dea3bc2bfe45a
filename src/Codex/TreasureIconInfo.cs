/*
 * A map treasure icon that decides from the player's map data whether it can be mined, is cooling
 * down or is gone, and displays itself to match. Start fetches the Button and runs Appear, which
 * evaluates the state once and fades the icon in. CheckIsMinable computes the state and stores the
 * spawn time that the countdown reads later. SetIconState applies the state, either attaching a
 * click listener or starting a once-per-second countdown. A click runs GetTreasure, which requests
 * the treasure, moves the map camera, plays the reward dialog and effects, then re-evaluates the
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using Codex.CountUp;
using DG.Tweening;
using Unity.Linq;

namespace Codex
{
    public class TreasureIconInfo : MonoBehaviour
    {
        public int TreasureId;
        public int MapId;
        public int PosX;
        public int PosY;
        public TimeSpan MinableTimeSpan;

        [SerializeField]
        Text RemainingTimeText;
        [SerializeField]
        GameObject goText;
        [SerializeField]
        Image TreasureImage;
        [SerializeField]
        RectTransform TreasureRect;
		[SerializeField]
		RectTransform textrect;

		[SerializeField]
        float miningPointMoveWait = 3;

        [SerializeField]
        GameObject ItemGetDialogPrefab;

        [SerializeField]
        GameObject ShowMiningItemAreaPrefab;

        IDisposable countDownDispose;
        Button button;
        IDisposable buttonDispose;
        /// <summary>
        /// Spawn time from the player's treasure record, set by CheckIsMinable; 0 means minable at
        /// once.
        /// </summary>
        long minableTime;

        IEnumerator Start()
        {
            this.RemainingTimeText.text = string.Empty;
            // Fetched before Appear because SetIconState subscribes to this button's clicks.
            this.button = this.gameObject.GetComponent<Button>();

            yield return this.StartCoroutine(this.Appear());
        }

        public IEnumerator Appear()
        {
            var state = this.CheckIsMinable();
            CodexUtil.DLog("Name:" + this.name + "_STATE:" + state);
            SetIconState(state);

            // Disabled icons stay hidden and skip the fade. For the others, the button and the
            // image Animator are enabled only after the fade time has passed.
            if (state != MineState.Disable)
            {
                this.TreasureImage.enabled = true;

                // フェードイン
                this.TreasureImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                this.TreasureImage.DOFade(1.0f, MapImageResourceLoader.MapIconAppearanceTime).SetEase(Ease.OutCirc);
                yield return new WaitForSeconds(MapImageResourceLoader.MapIconAppearanceTime);
                this.button.enabled = true;
                this.TreasureImage.gameObject.GetComponent<Animator>().enabled = true;
            }
        }

        private void SetClickable(bool clickable)
        {
            // ボタンがある場合はリスナーを解除する
            if (buttonDispose != null)
            {
                buttonDispose.Dispose();
                buttonDispose = null;
            }

            // クリック可能にする場合は、リスナーを登録する
            if (clickable == true)
            {
                // Each click is taken once through FirstOrDefault and mapped to either the skill
                // lock dialog or GetTreasure. Repeat resubscribes only after that inner work
                // completes, so clicks during an opening are not handled. Disposing the old
                // subscription first keeps at most one listener.
                buttonDispose = this.button.OnClickAsObservable().FirstOrDefault().Select(_ => {
                    return this.button.GetComponent<RectTransform>();
                }).SelectMany(rect => {
                    // Without player skill (6, 1) learned, a click only shows that skill's lock
                    // dialog.
                    bool isLearned = DATAPOOL.ROOT.playerskill.Learned(6, 1);
                    // 未所持
                    if (isLearned == false)
                    {
                        return DATAPOOL.ROOT.playerskill.LockDialog(6, 1);
                    }

                    return Observable.FromCoroutine(() => GetTreasure(rect));
                }).Repeat().Subscribe().AddTo(gameObject);
            }
        }

        IEnumerator GetTreasure(RectTransform buttonRectTransform)
        {
            // Touch is enabled here and disabled again on both exit paths below: the early return
            // and the normal end.
            SingletonBase<ScreenManager>.Instance.SetScreenTouchEnable(true);

            // 採掘データ取得
            yield return ObservableJRpc.GetTreasureItem(this.TreasureId).StartAsCoroutine();
			// Example: with a 800x600 parent and PosX, PosY of 400, 300 there is no wait; any
			// other position waits miningPointMoveWait seconds. The map screen is found by its
			// instance name, so it must exist.
			float waitTime = base.transform.parent.GetComponent<RectTransform> ().sizeDelta / 2 == new Vector2 (PosX, PosY) ? 0 : miningPointMoveWait;
			GameObject.Find ("MapScreen(Clone)").GetComponent<MapImageResourceLoader> ().SetCameraPos (PosX, PosY, waitTime);
			yield return new WaitForSeconds (waitTime);
            var itemGetDialog = this.gameObject.Add(this.ShowMiningItemAreaPrefab).GetComponent<MapMiningItemController>();

            Datapool.Staticdata.CodexRewardData[] rewardData = null;
            // reward_tableからリワードを取得
            try
            {
                // Rewards are read only after the item request completes; an exception while
                // converting leaves rewardData null, which the next check handles.
                rewardData = DATAPOOL.ROOT.reward.Select(t => new Datapool.Staticdata.CodexRewardData(t)).ToArray();
            }
            catch (Exception ex)
            {
                CodexUtil.ELog(string.Format("GetTreasure rewardData is Null :[ex]{0}", ex.Message));
            }

            if (rewardData.NullOrEmpty())
            {
                CodexUtil.ELog(string.Format("GetTreasure rewardData is Null"));
                SingletonBase<ScreenManager>.Instance.SetScreenTouchEnable(false);
                yield break;
            }

            int rewardNum = rewardData.Count();

            yield return itemGetDialog.SetupAsync(rewardData).StartAsCoroutine();

            yield return SingletonBase<ScreenManager>.Instance.ShowScreenEffect("MiningEffect", buttonRectTransform).StartAsCoroutine();
            yield return new WaitForSeconds(1.0f);

            this.TreasureRect.DOSizeDelta(new Vector2(50, 50), 0.5f);

            itemGetDialog.StartAnimationAsync().StartAsCoroutine();

            // The wait is bounded at 1.3 seconds per reward, so 3 rewards time out after 3.9
            // seconds; a timeout is logged and swallowed.
            yield return itemGetDialog
                .ShowEndAsObservable()
                .Timeout(System.TimeSpan.FromSeconds(rewardNum * 1.3f))
                .CatchIgnore((Exception ex) =>
                {
                    CodexUtil.ELog("TreasureOpen TimeOut");
                })
                .StartAsCoroutine((_) =>
                {
                    GameObject.Destroy(itemGetDialog.gameObject);
                });


            // コイン演出
            var rewardCoin = rewardData.Where(x => x.rewardType == CONSTPARAM.ENUM_reward_type.REWARD_POINT && x.rewardData.ItemId() == 1001).FirstOrDefault();
            if (rewardCoin != null)
            {
                var setting = new List<CountUpSetting>();
                // 更新前のコインの取得
                // 更新データに対して、与えられたコインを減算を行い、更新前のコインを取得
                // ※ コインの場合のみ
                setting.Add(new CountUpSetting(UserData.Coin() - rewardCoin.Num, UserData.Coin(), STATUS_UPDATE_EFFECT.COIN, 0, 0));
                yield return SingletonBase<ScreenManager>.Instance.UpdateStatusEffect(setting.ToArray()).StartAsCoroutine();
            }

            // Re-evaluated from the updated data, so the icon switches to cool time, disabled or
            // stays minable.
            MineState state = this.CheckIsMinable();
            this.SetIconState(state);

            SingletonBase<ScreenManager>.Instance.SetScreenTouchEnable(false);
            CodexUtil.DLog(string.Format("Get Treasure Completed!!"));
        }

        private void SetIconState(MineState state)
        {
            // Minable shows a 100x100 clickable icon; CoolTime shows a 50x50 icon with the time
            // text, removes the click listener and starts the countdown.
            switch (state)
            {
                case MineState.Minable:
                    this.TreasureImage.gameObject.SetActive(true);
                    this.TreasureRect.sizeDelta = new Vector2(100, 100);
                    this.goText.SetActive(false);
                    this.SetClickable(true);
                    break;
                case MineState.CoolTime:
                    this.TreasureImage.gameObject.SetActive(true);
                    this.TreasureRect.sizeDelta = new Vector2(50, 50);
                    this.goText.SetActive(true);
					this.textrect.localPosition = new Vector3 (-54, 0, 0);
                    this.SetClickable(false);
                    this.CountDownRemainingTime();

                    break;
                case MineState.Disable:
                    this.TreasureImage.gameObject.SetActive(false);
                    break;
            }
        }

        public void CountDownRemainingTime()
        {
            var observable = Observable.Timer(System.TimeSpan.FromSeconds(0), System.TimeSpan.FromSeconds(1));
            this.countDownDispose = observable.Subscribe(_ =>
            {
                string remainingTime = string.Empty;

                var localTime = DATAPOOL.ROOT.userdata.ap.nowtime;

                this.MinableTimeSpan = TimeUtils.GetRemainingTime(localTime, this.minableTime);

                if (this.MinableTimeSpan.TotalSeconds > 0)
                {
                    int hour = this.MinableTimeSpan.Hours;
                    // Minutes round up: 1 h 59 m 30 s gives hour 1 and minute 60, which carries
                    // over to "02:00". TimeSpan.Hours excludes whole days.
                    int min = this.MinableTimeSpan.Minutes + 1;

                    if (min >= 60)
                    {
                        min = 0;
                        hour++;
                    }

                    remainingTime = hour.ToString("D2") + ":" + min.ToString("D2");
                }
                else
                {
                    // Within the first second past zero the text shows "00:00". After that the
                    // countdown stops, the state is re-evaluated and the text is cleared.
                    if (this.MinableTimeSpan.TotalSeconds > -1)
                    {
                        remainingTime = "00:00";
                    }
                    else
                    {
                        this.countDownDispose.Dispose();
                        var state = this.CheckIsMinable();
                        this.SetIconState(state);
                    }
                }

                this.RemainingTimeText.text = remainingTime;
            }).AddTo(gameObject);
        }

        private MineState CheckIsMinable()
        {
            // A missing map record, a missing treasure list or no record for this treasure all
            // count as minable.
            var mapData = DATAPOOL.ROOT.map.FirstOrDefault(x => x.map_id == this.MapId);
            if (mapData == null || mapData.treasure == null)
            {
                return MineState.Minable;
            }

            var treasureData = mapData.treasure.FirstOrDefault(x => x.id == this.TreasureId);
            if (treasureData == null)
            {
                return MineState.Minable;
            }

            //採掘回数制限判定
            var playLimit = DATAPOOL.ROOT.Treasurelist[this.TreasureId.ToString()].play_limit;
            if (playLimit > 0)
            {
                if (treasureData.try_num >= playLimit)
                {
                    return MineState.Disable;
                }
            }

            var localTime = DATAPOOL.ROOT.userdata.ap.nowtime;

            this.minableTime = treasureData.spawn;

            this.MinableTimeSpan = TimeUtils.GetRemainingTime(localTime, this.minableTime);
            // While time remains, a notification entry keyed by this treasure id is added, or
            // updated in place, with the localized message and the local time when the wait ends.
            if (this.MinableTimeSpan.TotalSeconds > 0)
            {
                //PUSH実装：宝箱復活
                var pusyData = ApplicationManager.treasureNotificationList.Find(x => x.key == this.TreasureId);
                bool IsAdd = false;
                if (pusyData == null)
                {
                    IsAdd = true;
                    pusyData = new ApplicationManager.NotificationData();
                }

                var localDate = TimeUtils.GetLocalDate();
                var unixtime = localDate.AddSeconds(this.MinableTimeSpan.TotalSeconds);

                pusyData.key = this.TreasureId;
                pusyData.message = TextLocalize.GetLocalizeText(CONSTPARAM.Screen_text.ENUM_ID.PUSH_DIALOG_A02);
                pusyData.unixtime = unixtime;

                //Add処理
                if (IsAdd == true)
                {
                    ApplicationManager.treasureNotificationList.Add(pusyData);
                }
            }

            //タイムゼロ判定
            MineState stm = MineState.Disable;
            // A spawn time of 0, or one already reached, means minable; otherwise the treasure is
            // cooling down.
            if (this.minableTime == 0 || localTime >= this.minableTime)
            {
                stm = MineState.Minable;
            }
            else
            {
                stm = MineState.CoolTime;
            }
            return stm;
        }
    }

}
