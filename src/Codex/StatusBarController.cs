/*
 * Shows the player's stamina, rank, experience, coins and skill points, and plays count-up
 * animations when they change. Start wires the buttons, subscribes to StaminaManager's current and
 * max stamina and starts a one-second timer that calls UpdateContents. UpdateStamina stores
 * current and max, which UpdateContents then uses for the recovery times. UpdateEffect runs
 * count-up effects for stamina, coins or rank side by side and sets isUpdateEffectNow until all
 * finish, so the timer refresh does not overwrite the numbers while they animate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodexFramework.Util;
using DG.Tweening;
using Datapool;
using Datapool.Staticdata;
using Core;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using UniRx.Triggers;
using TextLocalize = Codex.TextLocalize;
using Codex.CountUp;
using Codex.shop;

namespace Codex {
    public class StatusBarController : Object2D, IScreenAnimation {

        /// <summary>
        /// Sound effect loaded before, and played during, the coin count-up.
        /// </summary>
        const int COIN_SE_ID = 196;

        #region SerializeField
        [SerializeField]
        Button RecoveryButton;
        [SerializeField]
        Button StaminaTimeSwap;
        [SerializeField]
        Button PurchaseButton;
        [SerializeField]
        Image StaminaBar;
        [SerializeField]
        Image RankBar;
        [SerializeField]
        Text CurrentStamina;
        [SerializeField]
        Text MaxStamina;
        [SerializeField]
        Text NextStaminaTime;
        [SerializeField]
        Text AllStaminaTime;
        [SerializeField]
        Text HaveCoinNum;
        [SerializeField]
        Text CurrentRank;
        [SerializeField]
        Text RemainingExp;
        /// <summary>次のスタミナ回復までの情報</summary>
        [SerializeField]
        GameObject AtFull;
        /// <summary>全スタミナ回復までの情報</summary>
        [SerializeField]
        GameObject AtNext;

        [SerializeField]
        GameObject resCountUpEffect;

        [SerializeField]
        RectTransform rtCoin;
        [SerializeField]
        RectTransform rtRank;

        [SerializeField]
        Button skillPointButton;
        [SerializeField]
        Image skillPointWaku;
        [SerializeField]
        Image sIconWhite;
        [SerializeField]
        Image rankWhite;
        [SerializeField]
        Image rankWhite2;
        [SerializeField]
        Text skillPointText;
        #endregion

        /// <summary>
        /// isNextStamina picks which of AtNext and AtFull is visible; the swap button flips it, but
        /// not while isStaminaFull is true.
        /// </summary>
        bool isNextStamina = false;
        bool isStaminaFull = false;

        /// <summary>
        /// Set by UpdateEffect and cleared when every effect completes; while true, UpdateContents
        /// returns at once.
        /// </summary>
        bool isUpdateEffectNow = false;
        /// <summary>
        /// Recomputed from the player's rank by every UpdateContents call; it filters clicks on the
        /// skill point button.
        /// </summary>
        bool buttonEnable;

        /// <summary>
        /// Stamina captured at the moment the recovery button is clicked, so the count-up starts
        /// from the value before healing.
        /// </summary>
        int beforeStamina = 0;

        /// <summary>
        /// Latest stamina values pushed into UpdateStamina; UpdateContents derives the missing
        /// stamina as max - current.
        /// </summary>
        int current, max;

        #region Test
        /// <summary>
        /// Inspector values: _type, _from and _to feed test(), while the durations below also time
        /// the real stamina, coin and rank effects.
        /// </summary>
        [HeaderAttribute("Test Parameter")]
        public Codex.CountUp.STATUS_UPDATE_EFFECT _type = Codex.CountUp.STATUS_UPDATE_EFFECT.RANK;
        public int _from = 15;
        public int _to = 20;

        public float stamina_duration = 1.5f;
        public float rank_duration = .8f;
        public float rank_fade_duration = .3f;
        public float coin_duration = .8f;
        public float scale_duration = .8f;

        /// <summary>
        /// Passed to every CountUpParticle.StartEffect call; its fadeOut_duration also times the
        /// icon vibration.
        /// </summary>
        private Codex.CountUp.debug__ param = new debug__
        (
            1.3f,
            -15,
            30,
            .3f,
            .3f,
            .1f,
            .01f
        );
        [Button("test", "ParticleTest")]
        public int ParticleTest;
        #endregion

        protected override IEnumerator Start() {
            // Outside the Japanese app, both time panels are moved to the same anchored position.
            if (!ApplicationManager.IsJpApp)               {
                AtNext.GetComponent<RectTransform>().SetAnchoredPos(new Vector2(-63.04f, -20.5f));
                AtFull.GetComponent<RectTransform>().SetAnchoredPos(new Vector2(-63.04f, -20.5f));
            }

            // StatusBar
            RecoveryButton.OnClickAsObservable()
                .Do(_ => beforeStamina = current)
                .Subscribe(_ =>
                {
                    // Do runs before this subscriber, so beforeStamina is already set when the
                    // callback builds a count-up from it to the stored ap.current.
                    ShopExtensions.StaminaHealSeqence(() => {
                        var upData = new CountUp.CountUpSetting[]
                        {
                            new CountUp.CountUpSetting(beforeStamina , DATAPOOL.ROOT.userdata.ap.current , STATUS_UPDATE_EFFECT.STAMINA, 0, 0)
                        };

                        this.UpdateEffect(upData).Subscribe().AddTo(gameObject);
                        // Also refreshes the coin count held by the screen header.
                        SingletonBase<ScreenManager>.Instance.UpdateHeaderStatusCointNum();
                    }, gameObject, 15);

                }).AddTo(gameObject);

            PurchaseButton.OnClickAsObservable()
                .Subscribe(_ => ShopExtensions.OpenShopScreen(gameObject))
                .AddTo(gameObject);

            StaminaTimeSwap.OnClickAsObservable()
                .Where(_ => !isStaminaFull)
                .Subscribe(_ =>
                {
                    // The two panels are always set to opposite states, so exactly one is shown
                    // after each click.
                    isNextStamina = !isNextStamina;

                    AtNext.SetActive(!isNextStamina);
                    AtFull.SetActive(isNextStamina);
                })
                .AddTo(gameObject);

            // スタミナの数値が更新されたらバーも更新
            Observable.CombineLatest(SingletonBase<StaminaManager>.Instance.CurrentStamina, SingletonBase<StaminaManager>.Instance.MaxStamina)
                .Subscribe(values =>
                {
                    // values come in the argument order of CombineLatest, current first and max
                    // second, which UpdateStamina reads by index.
                    UpdateStamina(values);
                })
                .AddTo(this.gameObject);

            InitText();

            // The rank gauge shows progress from the current rank's total_exp to the next rank's.
            // Example: totals 100 and 250 with exp 180 give 70 remaining and a gauge of 150,
            // filled 80/150.
            Playerrank curData = DATAPOOL.ROOT.Playerrank.findById(DATAPOOL.ROOT.userdata.rank);
            Playerrank rankData = DATAPOOL.ROOT.Playerrank.findById(DATAPOOL.ROOT.userdata.rank + 1);

            CurrentRank.text = curData.ID.ToString();
            var remainingExp = rankData.total_exp - DATAPOOL.ROOT.userdata.exp;
            var gaugeLength = rankData.total_exp - curData.total_exp;
            RemainingExp.text = remainingExp.ToString();
            CodexUtil.SetBarLength(RankBar, gaugeLength - remainingExp, gaugeLength);

            // A zero due time makes the first refresh run at once, then every second.
            Observable.Timer(System.TimeSpan.FromSeconds(0), System.TimeSpan.FromSeconds(1))
                .Subscribe(_ =>
                {
                    UpdateContents();
                })
                .AddTo(this.gameObject);

            skillPointButton.OnClickAsObservable()
                .Where(_ => buttonEnable)
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.SetNextScreen(70, null))
                .Subscribe()
                .AddTo(gameObject);

            yield break;
        }

        /// <summary>
        /// スタミナが更新された場合は表示を変更
        /// </summary>
        /// <param name="stamina"></param>
        void UpdateStamina(IList<int> stamina)
        {
            // Text, bar and colour below all follow from these two values.
            current = stamina[0];
            max = stamina[1];
            
            MaxStamina.text = "/" + max.ToString();
            CurrentStamina.text = current.ToString();
            CodexUtil.SetBarLength(StaminaBar, current, max);

            // Stamina above max, such as after a heal, is shown in green.
            if (current > max)
            {
                CurrentStamina.color = new Color32(109, 239, 130, 255);
            }
            else
            {
                CurrentStamina.color = Color.white;
            }

            // current >= max counts as full: the swap button stops responding and both time panels
            // are hidden.
            if (max > current)
            {
                isStaminaFull = false;
            }
            else
            {
                isStaminaFull = true;

                AtNext.SetActive(false);
                AtFull.SetActive(false);
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
        }

        public void UpdateContents()
        {
            if(DATAPOOL.ROOT.userdata == null)
            {
                return;
            }

            // Keeps the per-second refresh from overwriting values that are being animated.
            if (isUpdateEffectNow) return;

            ap_column apData = DATAPOOL.ROOT.userdata.ap;

            // Only the minutes and seconds of the converted timeleft are shown, as the time to the
            // next point.
            System.DateTime recoveryDateTime = TimeUtils.Unix2DateTime(apData.timeleft);
            int recoveryTime = max - current; //残り回復する必要があるスタミナ量

            // Every missing point but the next one costs a full interval, and the next one costs
            // timeleft, which counts as 0 when it equals 180. Example: interval 180, 3 missing,
            // timeleft 95 gives 180 * 2 + 95 = 455, shown as 07:35.
            int remainingTime = apData.interval * (recoveryTime - 1) + (apData.timeleft != 180 ? apData.timeleft : 0);
            int remainingHour = remainingTime / 60;
            int remainingMinutes = remainingTime % 60;

            NextStaminaTime.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_C, recoveryDateTime.ToString("mm:ss"));
            AllStaminaTime.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.SHOP_A_09, remainingHour.ToString("D2") + ":" + remainingMinutes.ToString("D2"));

            // The coins follow every change of the player's data, except while a battle's coin
            // reward waits for its count-up.
            if (TemporarilySaved.battleResultGetCoin == 0)
            {
                HaveCoinNum.text = UserData.Coin().ToString();
            }

            //スキルポイントが使用可能かどうか
            int rank_val = DATAPOOL.ROOT.userdata.rank;
            {
                int skill_point = DATAPOOL.ROOT.userdata.skill_point;
                // Counts above 99 are shown as 99.
                skillPointText.text = "" + ((skill_point <= 99) ? skill_point : 99);

                // The frame around the count is shown only while at least one point is held.
                skillPointWaku.gameObject.SetActive(skill_point > 0);
            }

            {
                buttonEnable = false;
                Color color = new Color32(255, 255, 255, 255);
                // From rank 2 the button is enabled and tinted grey; below that it stays disabled
                // and white.
                if (rank_val >= 2)
                {
                    buttonEnable = true;
                    color = new Color32(76, 76, 76, 255);
                }
                skillPointButton.interactable = buttonEnable;
                skillPointButton.image.color = color;
            }
        }

        /// <summary>
        /// コインの枚数が更新された場合に呼び出す
        /// </summary>
        public void UpdateCoinNum()
        {
            // Unlike UpdateContents, this writes the coin count even while a battle coin reward is
            // pending.
            HaveCoinNum.text = UserData.Coin().ToString();
        }

        /// <summary>
        /// シーン切り替え時に呼び出す
        /// </summary>
        public void InitText()
        {
            // The coin text is written here only when UserData.data exists, on top of the guard
            // UpdateContents already applies.
            UpdateContents();
            if (TemporarilySaved.battleResultGetCoin == 0 && UserData.data != null)
            {
                HaveCoinNum.text = UserData.Coin().ToString();
            }

            // Unless stamina is full, the display is reset to the AtNext panel.
            if (!isStaminaFull)
            {
                AtNext.SetActive(true);
                AtFull.SetActive(false);
            }
        }

        public IObservable<Unit> ShowAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type type)
        {
            return null;
        }

        public IObservable<Unit> HideAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type type)
        {
            return null;
        }

        public void test()
        {
            // Runs a single count-up built from the inspector's _type, _from and _to.
            var upData = new CountUp.CountUpSetting[]
            {
                new CountUp.CountUpSetting(_from,_to,_type, 0, 0)
            };

            this.UpdateEffect(upData).Subscribe().AddTo(gameObject);
        }

        public IObservable<Unit> UpdateEffect(CountUpSetting[] data)
        {
            // Each setting's effect is built at once; isUpdateEffectNow is cleared in Do, so it
            // stays set until the returned observable is subscribed and all effects have
            // completed.
            isUpdateEffectNow = true;

            var upEffectList = new List<IObservable<Unit>>();
            foreach (var n in data)
            {
                upEffectList.Add(UpdateEffectCore(n));
            }

            return upEffectList.WhenAll()
                .Do(_ => isUpdateEffectNow = false);
        }
        private IObservable<Unit> UpdateEffectCore(CountUpSetting setting)
        {
            CodexUtil.DLog(string.Format("UpdateEffect [type]: {0} ,[from]: {1}, [to]: {2}", setting.type, setting.fromValue, setting.toValue));

            // Each setting is routed by its type; a type without a case completes at once with no
            // effect.
            switch (setting.type)
            {
                case STATUS_UPDATE_EFFECT.NONE:  return Observable.ReturnUnit();
                case STATUS_UPDATE_EFFECT.STAMINA: return StaminaHealEffect(setting);
                case STATUS_UPDATE_EFFECT.COIN:
                    {
                        // Creates a new particle object from resCountUpEffect under the coin icon
                        // for each coin count-up.
                        var coin = rtCoin.gameObject.Add(resCountUpEffect).GetComponent<CountUpParticle>();

                        // Order: load the sound, run the particle, start the coin text tween
                        // without waiting for it, play the sound, shake the icon, then set the
                        // text from UserData.Coin() rather than from toValue.
                        return SingletonBase<SePlayer>.Instance.LoadAsync(COIN_SE_ID, false)
                            .SelectMany(_ => coin.StartEffect(param))
                            .Do(_ => 
                            {
                                DOVirtual.Float(setting.fromValue, setting.toValue, coin_duration, value =>
                                {
                                    HaveCoinNum.text = ((int)value).ToString();
                                }).SetEase(Ease.Linear);

                            })
                            .Do(_ => SingletonBase<SePlayer>.Instance.Play(COIN_SE_ID))
                            .SelectMany(_ => coin.VibratoIcon(rtCoin.GetChild(0), 1, param.fadeOut_duration))
                            .Do(_ => HaveCoinNum.text = UserData.Coin().ToString());
                    }
                case STATUS_UPDATE_EFFECT.RANK:
                    {
                        var rank = rtRank.gameObject.Add(resCountUpEffect).GetComponent<CountUpParticle>();

                        // RankUpEffect runs as a coroutine only after the particle's StartEffect
                        // emits.
                        return rank.StartEffect(param).SelectMany(_ => RankUpEffect(setting, rank));
                    }

            }

            return Observable.ReturnUnit();
        }
        IObservable<Unit> StaminaHealEffect(CountUpSetting data)
        {
            // The bar starts at fromValue / toValue and always fills to 1. Example: 30 to 90
            // starts at about 0.33.
            var per = (float)data.fromValue / data.toValue;
            // Takes the Image components under the bar's parent, its own included, except those
            // named gauge and back; at least two are needed, with ary[0] used as a white overlay
            // bar and ary[1] as a flash.
            var ary = StaminaBar.transform.parent.GetComponentsInChildren<Image>()
                .Where(x => x.name != "gauge" && x.name != "back")
                .ToArray();

            CurrentStamina.color = Color.white;
            StaminaBar.fillAmount = per;

            ary[0].color = Color.white;
            ary[0].fillAmount = StaminaBar.fillAmount;

            sIconWhite.rectTransform.localScale = Vector3.one;

            // The bar, overlay and number fill together and the number turns green when done; then
            // ary[1] and the stamina icon flash, and the icon grows and fades out with the
            // overlay.
            Sequence seq = DOTween.Sequence()
                .Append(StaminaBar.DOFillAmount(1, stamina_duration))
                .Join(ary[0].DOFillAmount(1, stamina_duration))
                .Join(DOVirtual.Float(data.fromValue, data.toValue, stamina_duration, value =>
                {
                    CurrentStamina.text = ((int)value).ToString();
                }).SetEase(Ease.Linear).OnComplete(() =>
                {
                    CurrentStamina.color = new Color32(109, 239, 130, 255);
                }))
                .Append(ary[1].DOFade(.5f, scale_duration / 2))
                .Join(sIconWhite.rectTransform.DOScale(new Vector3(1.25f, 1.25f, 1), scale_duration / 2))
                .Join(sIconWhite.DOFade(1, scale_duration / 2))
                .Append(ary[1].DOFade(0, scale_duration / 2))
                .Append(sIconWhite.rectTransform.DOScale(new Vector3(1.5f, 1.5f, 1), scale_duration / 2))
                .Join(sIconWhite.DOFade(0, scale_duration / 2))
                .Join(ary[0].DOFade(0, scale_duration / 2));

            return seq.onCompleteAsObservable().AsUnitObservable();
        }

        IEnumerator RankUpEffect(CountUpSetting data, CountUpParticle rank)
        {
            ///ランクアップに必要なパラメータ群
            Playerrank prevRank = DATAPOOL.ROOT.Playerrank.findById(data.before);
            // data.before and data.after are ranks, while fromValue and toValue are total
            // experience values.
            Playerrank nextRank = DATAPOOL.ROOT.Playerrank.findById(data.before + 1);
            Playerrank curRank = DATAPOOL.ROOT.Playerrank.findById(data.after);
            var currentExp = data.fromValue;
            var rankDiff = data.after - data.before;
            var isLevelUp = rankDiff != 0;
            var gaugeLength = nextRank.total_exp - prevRank.total_exp;
            var per = (float)(nextRank.total_exp - currentExp) / gaugeLength;

            rankWhite.fillAmount = RankBar.fillAmount;

            SingletonBase<FoxSDKManager>.Instance.ReachPlayerRank(data.before, data.after);

            // The icon shakes rankDiff + 1 times on a rank-up and once otherwise, for example 3
            // times from rank 5 to 7. This runs without being waited for, and the particle is
            // destroyed when it ends.
            rank.VibratoIcon(rtRank.GetChild(0), Mathf.Max(isLevelUp ? rankDiff + 1 : rankDiff, 1), param.fadeOut_duration)
                .Subscribe(_ =>
                {
                    rank.Destroy();
                }).AddTo(rank.gameObject);


            // Plays one full gauge per rank gained, each counting that rank's remaining experience
            // down to 0. From rank 5 to 7 this makes two passes, for i = 5 and i = 6.
            for (int i = data.before; i < data.after; i++)
            {
                int rankNum = i;
                prevRank = DATAPOOL.ROOT.Playerrank.findById(rankNum);
                nextRank = DATAPOOL.ROOT.Playerrank.findById(rankNum + 1);
                var remainingExp = nextRank.total_exp - currentExp;
                gaugeLength = nextRank.total_exp - prevRank.total_exp;
                per = (float)remainingExp / gaugeLength;
                currentExp = prevRank.total_exp + remainingExp;

                rankWhite.color = Color.white;
                // Yielding the nested coroutine makes each gauge finish before the next one
                // starts.
                yield return RankGaugeEffect(1, nextRank, remainingExp, 0, isLevelUp);
            }
            
            {
                // Last pass: a partial gauge inside the final rank. Example: totals 1000 and 1500
                // with toValue 1200 give remaining 300, gauge 500, fill 0.4, and a count from 500
                // down to 300.
                nextRank = DATAPOOL.ROOT.Playerrank.findById(data.after + 1);
                var remainingExp = nextRank.total_exp - data.toValue;
                gaugeLength = nextRank.total_exp - curRank.total_exp;

                rankWhite.color = Color.white;
                per = (float)(gaugeLength - remainingExp) / gaugeLength;

                yield return RankGaugeEffect(per, nextRank, gaugeLength, remainingExp, false);
            }
        }

        IEnumerator RankGaugeEffect(float per, Playerrank rank, int _from, int _to, bool islevelUp)
        {
            // The bar and white overlay fill to per while the text counts from _from to _to; then
            // the overlay fades out.
            Sequence seq = DOTween.Sequence()
                .Append(RankBar.DOFillAmount(per, rank_duration))
                .Join(rankWhite.DOFillAmount(per, rank_duration))
                .Join(DOVirtual.Float(_from, _to, rank_duration, value =>
                {
                    RemainingExp.text = ((int)value).ToString();
                }).SetEase(Ease.Linear))
                .Append(rankWhite.DOFade(0, rank_fade_duration));

            if (islevelUp)
            {
                // On a rank-up, the second white image fades in together with that fade-out; its
                // later fade-out is added in both cases.
                seq.Join(rankWhite2.DOFade(1, rank_fade_duration));
            }

            seq.Append(rankWhite2.DOFade(0, rank_fade_duration).OnComplete(() =>
                {
                    // rank is the row of the next rank, so a full gauge shows its ID and resets
                    // both bars to 0, while a partial gauge shows ID - 1 and keeps the fill.
                    var levelUp = per >= 1;
                    //ランクアップしたかどうかでランクと経験値の増え方が変わる
                    CurrentRank.text = levelUp ? rank.ID.ToString() : (rank.ID - 1).ToString();

                    rankWhite.fillAmount = RankBar.fillAmount = levelUp ? 0 : RankBar.fillAmount;
                }));

            // Waits for the whole sequence to complete, which keeps the passes of RankUpEffect in
            // order.
            yield return seq.onCompleteAsObservable().StartAsCoroutine();
        }
    }
}
