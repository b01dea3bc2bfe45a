/*
 * Plays the gacha draw animation: one orb per drawn reward, with a color chosen by rarity,
 * launched along preset paths while the screen shakes. SetUp must finish first: it loads the four
 * orb prefabs, rebuilds the path list, reads the draw results into rarityData and MaxRarity, picks
 * the prelude sprite and creates hidden orbs. After that, OnShakeCamera zooms and shakes the
 * background and ShakeField, and OrbDischarge restores the scale and fires the orbs one after
 * another. Skip completes every tracked tween at once. Sequences are stored in tweenSeqList so
 * that they can be killed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using Datapool.Staticdata;
using Codex.Gacha;
using DG.Tweening;

namespace Codex{
    public class GachaProductionScreen : Object2D{
        //SE_ID
        const int SE_ID_SHAKE = 209; //画面が揺れる
        const int SE_ID_ORB = 210; //オーブの色
        const int SE_ID_ORB_SINGLE = 234; //オーブの色最後１個

        [SerializeField] Image InEffect;
        [SerializeField] Image SkipImage;
        [SerializeField] Button BlackBGButton;
        [SerializeField] GameObject OrbCanvas;
        [SerializeField] RectTransform ShakeField;

        public Transform[] MoveType1;
        public Transform[] MoveType2;
        public Transform[] MoveType3;
        public Transform[] MoveType4;
        public Transform[] MoveType5;
        public Transform[] MoveType6;
        public Transform[] MoveType7;
        public Transform[] MoveType8;
        public Transform[] MoveType9;
        public Transform[] MoveType10;

        List<GachaExtraData> GachaResultData = new List<GachaExtraData>();
        List<int> rarityData = new List<int>();
        /// <summary>
        /// Index i holds the MoveTypeN array with N = i + 1, and orb i follows that path.
        /// </summary>
        List<Transform[]> movePosition = new List<Transform[]>(); //Orbの移動位置情報
        List<GameObject> orbList = new List<GameObject>(); //Orbのオブジェクト格納用
        List<Sequence> tweenSeqList = new List<Sequence>();
        /// <summary>
        /// Highest rarity among the drawn rewards. It chooses the prelude sprite in SetUpCore:
        /// below 4 gives silver, 4 gives gold, and 5 or more gives rainbow.
        /// </summary>
        int MaxRarity = 0;

        GameObject blackOrb;
        GameObject silvelOrb;
        GameObject goldOrb;
        GameObject rainbowOrb;

        public IObservable<Unit> SetUp(){
            return Observable.FromCoroutine(() =>
            {
                return SetUpCore();
            });
        }
        /// <summary>
        /// The order matters. The prefabs must be loaded before OrbCreate instantiates them.
        /// ResetData clears movePosition, so AddTransform has to come after it. SetRarityData fills
        /// MaxRarity, which the sprite choice reads.
        /// </summary>
        IEnumerator SetUpCore(){
            yield return AssetLoader.loadPrefab("black_Orb").Do(go => blackOrb = go).StartAsCoroutine();
            yield return AssetLoader.loadPrefab("silvel_Orb").Do(go => silvelOrb = go).StartAsCoroutine();
            yield return AssetLoader.loadPrefab("gold_Orb").Do(go => goldOrb = go).StartAsCoroutine();
            yield return AssetLoader.loadPrefab("rainbow_Orb").Do(go => rainbowOrb = go).StartAsCoroutine();
            ResetData();
            AddTransform();
            SetRarityData();
            if(MaxRarity < 4)
                InEffect.sprite = SpriteLoader.loadSprite("ga_prelude_silver");
            else if(MaxRarity == 4)
                InEffect.sprite = SpriteLoader.loadSprite("ga_prelude_gold");
            else if(MaxRarity >= 5)
                InEffect.sprite = SpriteLoader.loadSprite("ga_prelude_rainbow");

            for(int i = 0; i < rarityData.Count; i++){
                OrbCreate(rarityData[i]);
            }

            yield return PreloadEffectSE().StartAsCoroutine();
        }

        //引き演出をスキップ
        void Skip(){
            //ボタンを消す
            SkipImage.enabled = false;

            //引き演出のアニメーションを停止
            LeanTween.cancelAll(true);
            // Kill(true) completes each sequence before killing it, so shakes and zooms jump to
            // their end values instead of freezing partway.
            tweenSeqList.ForEach(x => x.Kill(true));
            tweenSeqList.Clear();

            //跳ねる画面を揺らす、それ以外は開始値にすぐさま戻す
            Sequence seq = DOTween.Sequence();
            // A 0.1 s version of the OrbDischarge sequence: scale back to 1 with a short shake,
            // then snap the background to the origin.
            seq.Append(ScreenManager.Instance.backgroundRawImage.rectTransform.DOScale(Vector3.one, 0.1f));
            seq.Join(ScreenManager.Instance.backgroundRawImage.rectTransform.DOShakePosition( 0.1f, 35f, 35 ).SetEase(Ease.OutCubic));
            seq.Join(ShakeField.DOScale(new Vector2(1f, 1f), 0.1f));
            seq.Join(ShakeField.transform.DOShakePosition( 0.1f, 35f, 35, snapping : true).SetEase(Ease.OutCubic));
            seq.Append(ScreenManager.Instance.backgroundRawImage.rectTransform.DOLocalMove(Vector3.zero, 0.1f, true));

            //モーションブラー削除
            var blur = ScreenManager.Instance.DefaultCamera.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>();
            blur.enabled = false;
            // 0.8 is the same value that OrbDischarge restores when its timer ends.
            blur.blurAmount = 0.8f;
        }

        IObservable<Unit> PreloadEffectSE(){
            var seIdList = new int[] {
                206, //スクリーン振動開始
                207, //スクリーン振動
                208, //スクリーン振動終了
                SE_ID_SHAKE, //画面が揺れる
                SE_ID_ORB, //オーブの色
                SE_ID_ORB_SINGLE, //オーブの色最後１個
                };
            // Starts one load per sound ID. WhenAll emits only after every load has finished, so
            // the caller's yield waits for all six sounds.
            var observables = seIdList.Select(seId => SePlayer.Instance.LoadAsync(seId));
            return Observable.WhenAll(observables);
        }

        /// <summary>
        /// Appends one rarity per supported reward, in draw order, and raises MaxRarity as it goes.
        /// Reward types it does not handle are logged and add nothing.
        /// </summary>
        void SetRarityData(){
            GachaResultData = DATAPOOL.ROOT.gacha_lottery.MainArray().ToList();

            foreach(var data in GachaResultData){
                switch(data.rewardType){
                    case CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_REAL:
                        var guardianReal = data.rewardData as Player_guardian;
                        rarityData.Add(guardianReal.rarity);
                        RarityChack(guardianReal.rarity);
                        break;

                    case CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_ORB:
                        var guardianOrb = DatapoolFinderEx.findById<Playerguardian_orb, int>(DATAPOOL.ROOT.Playerguardian_orb, data.rewardData.ItemId());
                        rarityData.Add(guardianOrb.SdPlayerGuardian().rarity);
                        RarityChack(guardianOrb.SdPlayerGuardian().rarity);
                        break;

                    case CONSTPARAM.ENUM_reward_type.REWARD_MAGICSTONE:
                        var magicstone = data.rewardData as Magicstone;
                        var num = magicstone.rarity;
                        // For example, a magic stone of rarity 5 is recorded as 4, so it shows a
                        // gold orb and a gold prelude.
                        if(num > 4){//オーブのレアリティに違いがないから星４のオーブ画像に変更。
                            num = 4;
                        }
                        rarityData.Add(num);
                        RarityChack(num);
                        break;

                    case CONSTPARAM.ENUM_reward_type.REWARD_TICKET:
                        var ticket = data.rewardData as Ticket;
                        rarityData.Add(ticket.rarity);
                        RarityChack(ticket.rarity);
                        break;

                    case CONSTPARAM.ENUM_reward_type.REWARD_GEAR:
                        var gear = data.rewardData as Gear_main;
                        // Gear always counts as rarity 4, which gives a gold orb.
                        rarityData.Add(4);//現状レアリティ情報無し
                        RarityChack(4);
                        break;

                        case CONSTPARAM.ENUM_reward_type.REWARD_NON:
                        case CONSTPARAM.ENUM_reward_type.REWARD_POINT:
                        case CONSTPARAM.ENUM_reward_type.REWARD_QUEST:
                        case CONSTPARAM.ENUM_reward_type.REWARD_BATTLE:
                        case CONSTPARAM.ENUM_reward_type.REWARD_FUNCTION:
                        CodexUtil.WLog("no difine rewardType :" + data.rewardType);
                        break;

                    default:
                        CodexUtil.WLog("no difine rewardType :" + data.rewardType);
                        break;
                }
            }
        }
        /// <summary>
        /// Keeps a running maximum. MaxRarity only ever grows until ResetData sets it back to 0.
        /// </summary>
        void RarityChack(int num){
            //演出用ステートのレアリティ確認
            if(MaxRarity < num)
                MaxRarity = num;
        }
        /// <summary>
        /// Starts motion blur for 2 seconds. A timer tied to this object's lifetime then turns the
        /// blur off and hides the skip button.
        /// </summary>
        public void OrbDischarge(){
            //モーションブラーリセット
            var blur = ScreenManager.Instance.DefaultCamera.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>();
            blur.blurAmount = 0.5f;
            blur.enabled = true;
            Observable.ReturnUnit()
                .Delay(TimeSpan.FromSeconds(2f))
                .Do(_ =>
                    {
                        blur.enabled = false;
                        blur.blurAmount = 0.8f;
                        SkipImage.enabled = false;
                    }
                )
                .Subscribe()
                .AddTo(gameObject);

            //アニメーション矯正開始値に
            Sequence seq = DOTween.Sequence();
            tweenSeqList.Add(seq);
            // Over 2 s this undoes the 1.2 zoom from OnShakeCamera while shaking, then snaps the
            // background back to its local origin.
            seq.Append(ScreenManager.Instance.backgroundRawImage.rectTransform.DOScale(Vector3.one, 2f));
            seq.Join(ScreenManager.Instance.backgroundRawImage.rectTransform.DOShakePosition(2f, 35f, 35).SetEase(Ease.OutCubic));
            seq.Join(ShakeField.DOScale(new Vector2(1f, 1f), 2.0f));
            seq.Join(ShakeField.transform.DOShakePosition(2f, 35f, 35, snapping : true).SetEase(Ease.OutCubic));
            seq.Append(ScreenManager.Instance.backgroundRawImage.rectTransform.DOLocalMove(Vector3.zero, 0.1f, true));

            int wait = 0;
            // A different sound plays when exactly one orb is shown.
            SingletonBase<SePlayer>.Instance.Play((orbList.Count != 1) ? SE_ID_ORB : SE_ID_ORB_SINGLE);//orb色指定出現音
            // The orbs launch in reverse order, each 0.15 s after the one before. With 3 orbs, orb
            // 2 starts at 0 s, orb 1 at 0.15 s and orb 0 at 0.30 s.
            for(int i = orbList.Count - 1; i >= 0; i--){
                OrbDraw(rarityData[i], i, wait);
                wait++;
            }

        }
        /// <summary>
        /// Zooms the background and ShakeField to 1.2 over 4 s while shaking them. The sequence is
        /// tracked so that Skip can complete it.
        /// </summary>
        public void OnShakeCamera(){
            Sequence seq = DOTween.Sequence();
            tweenSeqList.Add(seq);
            seq.Append(ScreenManager.Instance.backgroundRawImage.rectTransform.DOScale(new Vector2(1.2f, 1.2f), 4f));
            seq.Join(ScreenManager.Instance.backgroundRawImage.rectTransform.DOShakePosition(4f, 35f, 35).SetEase(Ease.OutCubic));
            seq.Join(ShakeField.DOScale(new Vector2(1.2f, 1.2f), 4.0f));
            seq.Join(ShakeField.transform.DOShakePosition(4f, 35f, 35).SetEase(Ease.OutCubic));
            SingletonBase<SePlayer>.Instance.Play(SE_ID_SHAKE);//画面が揺れる音
        }

        /// <summary>
        /// Destroys any orbs from an earlier run and clears every list, so a repeated SetUp starts
        /// from empty.
        /// </summary>
        void ResetData(){
            MaxRarity = 0;
            rarityData.Clear();
            movePosition.Clear();
            orbList.ForEach(x => { if(x != null) Destroy(x); });
            orbList.Clear();
            GachaResultData.Clear();
        }
        void AddTransform(){
            movePosition.Add(MoveType1);
            movePosition.Add(MoveType2);
            movePosition.Add(MoveType3);
            movePosition.Add(MoveType4);
            movePosition.Add(MoveType5);
            movePosition.Add(MoveType6);
            movePosition.Add(MoveType7);
            movePosition.Add(MoveType8);
            movePosition.Add(MoveType9);
            movePosition.Add(MoveType10);
        }

        #region Orb
        /// <summary>
        /// Instantiates a hidden orb at the center of OrbCanvas with the canvas's scale. A rarity
        /// that RarityTypeCheck maps to 0 creates no orb.
        /// </summary>
        void OrbCreate(int rarity){
            int type = RarityTypeCheck(rarity);
            GameObject OrbObj = (type == 1) ? Instantiate(blackOrb):                        //BLACK
                                (type == 2) ? Instantiate(silvelOrb):                       //SILVER
                                (type == 3) ? Instantiate(goldOrb):                          //GOLD
                                (type == 4) ? Instantiate(rainbowOrb):                        //RANBOW
                                                null;                                      //何もしない
            if(OrbObj != null){
                OrbObj.transform.SetParent(OrbCanvas.transform);
                OrbObj.transform.localScale = OrbCanvas.transform.localScale;
                OrbObj.transform.localPosition = Vector3.zero;
                OrbObj.SetActive(false);
                orbList.Add(OrbObj);
            }
        }
        //オーブがでてくる
    void OrbDraw(int rarity, int index, int wait){
            // Each orb grows to three times its size over 0.45 s while it travels its path for 0.6
            // s, so it reaches full size before it stops.
            var size = new Vector3(3f,3f,3f);
            // The delay is 0.15 s times the launch position given by the caller.
            LeanTween.delayedCall(0.15f * wait, () =>{
                if(rarity < 4){
                    orbList[index].SetActive(true);
                    iTween.MoveTo(orbList[index], iTween.Hash( "path", movePosition[index], "time", 0.6, "easetype", "linear" ));
                    LeanTween.scale(orbList[index].gameObject ,size, 0.45f).setEase(LeanTweenType.easeInCirc);
                }
                else if(rarity == 4){
                    orbList[index].SetActive(true);
                    iTween.MoveTo(orbList[index], iTween.Hash( "path", movePosition[index], "time", 0.6, "easetype", "linear" ));
                    LeanTween.scale(orbList[index] ,size, 0.45f).setEase(LeanTweenType.easeInCirc);
                }
                else if(rarity >= 5){
                    orbList[index].SetActive(true);
                    iTween.MoveTo(orbList[index], iTween.Hash( "path", movePosition[index], "time", 0.6, "easetype", "linear" ));
                    LeanTween.scale(orbList[index],size, 0.45f).setEase(LeanTweenType.easeInCirc);
                }
            });
        }
        //レアリティによる、オーブのタイプチェック
        int RarityTypeCheck(int rarity){
            // The mapping is 1–2 to black, 3 to silver, 4 to gold and 5–6 to rainbow. Any other
            // rarity returns 0.
            if(rarity == 1 || rarity == 2)
                return 1;
            else if(rarity == 3)
                return 2;
            else if(rarity == 4)
                return 3;
            else if(rarity == 5 || rarity == 6)
                return 4;
            else
                return 0;
        }
        #endregion
        //デストロイ
        protected override void OnDestroy(){
            // Clears the prefab references before the base teardown runs.
            blackOrb = null;
            goldOrb = null;
            silvelOrb = null;
            rainbowOrb = null;
            base.OnDestroy();
        }
    }
}
