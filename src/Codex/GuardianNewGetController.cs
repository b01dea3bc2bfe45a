/*
 * Presents a newly drawn guardian. SetupAsync runs SetupCore, which preloads the voice and sound,
 * loads the 3D model, parks it out of view and attaches a camera whose render texture ShowGuardian
 * puts into screenImage. Multi draws hold a flash image before ShowGuardian; single draws show at
 * once. ShowGuardian plays the model's motion, stars and voice. When the motion ends, effectEnd
 * emits, which runs the close handler wired in SetupCore and leads to Close destroying the model,
 * the camera and this object. EffectEndAsObservable creates the subject lazily, and ShowGuardian
 * only reads it from a next-frame callback.
 */
using Codex.Gacha;
using Datapool.Staticdata;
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
    public class GuardianNewGetController : ScreenBase
    {
        /// <summary>
        /// 英霊化を見るにはRender Textureを使わなければ見れないため
        /// StaticDataから作った3Dモデルを Render Textureを使い2Dに変換する
        /// RawImageにRenderTexureを持ってきて
        /// 加工した3Dモデルを2D変換させた画像を写し
        /// 最終的にはRawImageに写っているように見せている
        /// </summary>
        private GameObject guardianGetCamera;
        /// <summary>
        /// The instantiated model. Inside SetupCore a local named guardian holds the
        /// Player_guardian data, so there the model is reached as this.guardian. Close destroys it.
        /// </summary>
        private GameObject guardian;
        //StaticDataから作った3Dモデルのprefabが入る鋳物
        public static readonly string LayerName = "PlayerGuardian";

        [SerializeField] private GameObject starRes;
        [SerializeField]private GameObject guardianGetCameraRes;
        [SerializeField]private RawImage screenImage;//英霊化を見るRawImage
        [SerializeField] private Image flashingImage;
        [SerializeField] private Image mask;
        [SerializeField] private Text pleaseTapText;
        /// <summary>
        /// 5秒経ったら勝手に閉じるフラグ
        /// </summary>
        [Range (0f,10f),SerializeField] private float autoCloseTime = 5f;
        /// <summary>
        /// 光った状態のなる時間（変更できるように DOTWeenではなく　LeanTweenを使いだしています)
        /// </summary>
        [Range(0f, 10f), SerializeField] private float flashingDelay =1.0f;
        /// <summary>
        /// Seconds of the flash image's alpha tween from 0 to 1. It starts only after flashingDelay
        /// and is used only on multi draws.
        /// </summary>
        [SerializeField]
        [Range(0f, 10f)]
        private float flashingTime = 0.3f;

        /// <summary>
        /// Joined with lightName1 or lightName2 in SetGuardianLight to build a bundle path such as
        /// "Screen/GuardianScreen/Deck/GuardianTo2DLight1.prefab".
        /// </summary>
        private const string lightPrefabPath = "Screen/GuardianScreen/Deck/";
        private const string lightName1 = "GuardianTo2DLight1.prefab";
        private const string lightName2 = "GuardianTo2DLight2.prefab";
        private const int SE_ID_NEW_GET = 211;

        /// <summary>
        /// These ScreenBase hooks do nothing; setup is driven through SetupAsync instead.
        /// </summary>
        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield break;
        }
        protected override void InitializeScreen()
        {
        }
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        /// <summary>
        /// The returned observable completes when SetupCore ends, after both lights are attached,
        /// not when the effect ends; the end of the effect is reported by EffectEndAsObservable.
        /// </summary>
        public IObservable<Unit> SetupAsync(GachaExtraData data,bool isSingle, int gacha_group_id)
        {
            return Observable.FromCoroutine(() => SetupCore(data,isSingle, gacha_group_id));
        }

        /// <summary>
        /// 英霊ゲットの演出が終了した際に発するストリーム。
        /// </summary>
        private Subject<Unit> effectEnd;

        /// <summary>
        /// Every caller shares one subject. After Close completes it, later subscribers receive
        /// only completion.
        /// </summary>
        public IObservable<Unit> EffectEndAsObservable()
        {
            return effectEnd ?? (effectEnd = new Subject<Unit>());
        }
        /// <summary>フラッシュがおさまった際に発するストリーム</summary>
        private Subject<Unit> flashEnd;
        /// <summary>
        /// Only OnCompleted is ever sent on this subject, from the multi-draw flash tween, so
        /// subscribers must react to completion rather than to values.
        /// </summary>
        public IObservable<Unit> FlashEffectEndAsObservable()
        {
            return flashEnd ?? (flashEnd = new Subject<Unit>());
        }

        IEnumerator SetupCore(GachaExtraData data,bool isSingle, int gacha_group_id)
        {
            var guardian = data.rewardData as Player_guardian;
            //ガチャ画面でのミニゲーム中に画面を飛ばすと演出が飛ぶ&&画面が埋まってくる ので戻す
            if (guardian.ItemId() == 0)
            {
                SingletonBase<ScreenManager>.Instance.OnBackPressed();
                yield break;
            }
            // The voice is preloaded only if a record is found. This happens before anything is
            // shown, so the voice that ShowGuardian plays is already loaded.
            var voice = DATAPOOL.ROOT.Voice.findById(guardian.voice);
            if (voice != null)
            {
                yield return StartCoroutine(SingletonBase<VoicePlayer>.Instance.PreLoad(voice.ID, voice.gacha));
            }

            // Loads the sound effect that ShowGuardian plays.
            yield return Observable.StartAsCoroutine(PreloadEffectSE());

            //guardian画像を読み込む
            yield return Observable.StartAsCoroutine(AssetLoader.fromAB<GameObject>(guardian.prefab3d()), go => this.guardian = Add3DObject(go));

            //guardianの位置が実際目で見れない所に移動
            this.guardian.transform.position = Vector3.right * 100;
            // The RawImage is switched on here, but its texture is assigned only in ShowGuardian.
            screenImage.enabled = true;
            //指示棒を持つ状態
            guardianGetCamera = this.guardian.Add(guardianGetCameraRes);
            // The camera is created as a child of the model and then moved to the scene root, so
            // later changes to the model's transform do not carry it along. ScreenGuardianCamera
            // is given the model as its target.
            guardianGetCamera.transform.SetParent(null);
            guardianGetCamera.SafeAddComponent<ScreenGuardianCamera>().SetTargetGuardianModel(this.guardian, guardian, 25, false);
            // The model stays hidden until ShowGuardian makes it visible one frame later.
            var controller = this.guardian.AddComponent<PlayerGuardianController>();
            controller.SetVisibility(false);

            //複数回だったら
            if (!isSingle)
            {
                //光った状態のまま待機しディレイが終わったら画像を徐々に表示していく
                LeanTween.delayedCall(gameObject, flashingDelay, () =>
                {
                    // FlashingImage receives each interpolated colour. With the defaults of a 1.0
                    // s delay plus a 0.3 s tween, the model is revealed about 1.3 s after this
                    // point.
                    LeanTween.value(gameObject, FlashingImage, new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), flashingTime)
                    .setEase(LeanTweenType.easeInExpo)
                    .setOnComplete(() =>
                 {
                 //光る画像を非表示に
                 flashingImage.enabled = false;
                     // The flash is reported as finished before the model is shown.
                     flashEnd.OnCompleted();
                 //guardianを表示
                 ShowGuardian(controller,guardian);
             });
                });
            }
            else
                ShowGuardian(controller, guardian);

            // Runs on the first effectEnd value. Single draws also request the guardian detail
            // screen; both kinds of draw then Close.
            OnEffectComplited(() => {

                if (isSingle)
                {
                    // Finds the owned guardian whose uniqueId equals the draw's unique_id as a
                    // string. If none matches, FirstOrDefault gives null and that null is passed
                    // to the detail setting.
                    var detailSetting = DatapoolExtensionForPlayerGuardian.HaveGuardians(DATAPOOL.ROOT)
                               .Where(x => x.uniqueId == data.unique_id.ToString()).FirstOrDefault();

                    // The screen change is started but not waited on, and Close follows at once.
                    Observable.StartAsCoroutine(SingletonBase<ScreenManager>.Instance.SetNextScreen(ENUM_SCREEN.HAVEGUARDIAN_SCREEN, new GuardianDetailScreen.GuardianDetailSetting(detailSetting)));
                }
                Close();
                     });
            // The end of the effect is watched before the lights load: a motion shorter than their
            // load would otherwise end unseen. The lights are attached after ShowGuardian may already
            // have started; on single draws the model can appear for a moment before they load.
            yield return Observable.StartAsCoroutine(SetGuardianLight(lightName1));
            yield return Observable.StartAsCoroutine(SetGuardianLight(lightName2));
        }

        /// <summary>
        /// The subscription is tied to this component's lifetime by AddTo.
        /// </summary>
        void OnEffectComplited(Action closeAction)
        {
            //バトルカットイン表示終了時の処理
            EffectEndAsObservable().Subscribe(end => closeAction()).AddTo(this);
        }

        /// <summary>
        /// Completes effectEnd before destroying the model, the camera and this object. Close runs
        /// from inside effectEnd's handler.
        /// </summary>
        void Close()
        {
            //入力の停止
            effectEnd.OnCompleted();
            Destroy(guardian);
            Destroy(guardianGetCamera);
            Destroy(gameObject);
        }   
        /// <summary>
        /// A second setup path. It moves the model to LayerName, creates the camera as a child of
        /// the model, lowers the model by 0.2 on local y, enables DetailGuardianCamera, and then
        /// takes the same flash-or-show branch as SetupCore.
        /// </summary>
        void OnLoadGuardianPrefab(bool isSingle, Player_guardian playerGuardian)
        {
            BattleStageUtils.ChangeGameObjectLayer(guardian, LayerName);
            //２Dの画像を写すためのAddする
            guardianGetCamera = Instantiate(guardianGetCameraRes);
            guardianGetCamera.transform.SetParent(guardian.transform);
            guardian.transform.localPosition -= new Vector3(0, 0.2f, 0);
            guardianGetCamera.GetComponent<DetailGuardianCamera>().enabled = true;
            var controller = guardian.AddComponent<PlayerGuardianController>();
            controller.SetVisibility(false);

            //複数回だったら
            if(!isSingle)
            {
                //光った状態のまま待機しディレイが終わったら画像を徐々に表示していく
                LeanTween.delayedCall(gameObject, flashingDelay, () =>
                {
                    LeanTween.value(gameObject, FlashingImage, new Color(1, 1, 1, 0), new Color(1,1,1,1), flashingTime)
                    .setEase(LeanTweenType.easeInExpo)
                    .setOnComplete(() =>
                    {
                        //光る画像を非表示に
                        flashingImage.enabled = false;
                        flashEnd.OnCompleted();
                        //guardianを表示
                        ShowGuardian(controller,playerGuardian);
                    });
                });
            }
            else
                ShowGuardian(controller, playerGuardian);
        }


        /// <summary>
        /// The camera is found among guardianGetCamera's children, so guardianGetCamera must
        /// already be set. The mask and screenImage are enabled together with the sound.
        /// </summary>
        void ShowGuardian(PlayerGuardianController controller, Player_guardian playerGuardian)
        {
            SingletonBase<SePlayer>.Instance.Play(SE_ID_NEW_GET);
            //２D画像を写すオブジェクトを見えるようにする
            screenImage.enabled = true;
            mask.enabled = true;
            screenImage.texture = guardianGetCamera.GetComponentInChildren<Camera>().targetTexture;

            // Waiting one frame lets the RawImage show the render texture before the model
            // appears. When the motion finishes, effectEnd emits and the close handler runs.
            Observable.NextFrame().Subscribe(__ => {
                controller.SetVisibility(true);
                controller.PlayMotion(4, () => { 
                        effectEnd.OnNext(Unit.Default);
            });

                //星を飛ばしていく
                StartRealityStarMove(playerGuardian);
                // Plays the Gacha voice of the guardian's voice id, which SetupCore may have
                // preloaded.
                SingletonBase<VoicePlayer>.Instance.Play(playerGuardian.voice,VoicePlayer.VoiceType.Gacha);
            }).AddTo(this);
        }
        /// <summary>
        /// Per-frame callback for the LeanTween colour tween.
        /// </summary>
        void FlashingImage(Color color)
        {
            flashingImage.color = color;
        }

        /// <summary>
        /// Creates one star per rarity point; a rarity of 0 or less creates none.
        /// </summary>
        void StartRealityStarMove(Player_guardian playerGuardian)
        {
            for (var i = 0; i < playerGuardian.rarity; i++)
            {
                StartCoroutine(CreateStar(i, playerGuardian));
            }
        }
        /// <summary>
        /// Delays grow by 0.1 s per index, and the last star gets 0.07 s more. With rarity 3 the
        /// delays are 0, 0.1 and 0.27.
        /// </summary>
        IEnumerator CreateStar(int index,Player_guardian playerGuardian)
        {
            //遅延をかける #可視性向上の為
            var delayTime = index * 0.1f;
            if (index == playerGuardian.rarity - 1)
            {
                //最後の星が到着するまでに間隔を空ける
                delayTime += 0.07f;
            }
            //Animationをつけていないのでゴールを決めて何故か移動させます
            var starCenter = gameObject.Child("StarCenterPos").GetComponent<RectTransform>();
            var starSize =starCenter.sizeDelta;
            var starWidth = starSize.x;
            //星は5枚なので「ずれ」を中央にするためにゴールをずらす
            var xOffset = starWidth * playerGuardian.rarity / 2 - starWidth * index;
            var goalPos = new Vector2(starCenter.anchoredPosition.x, starCenter.anchoredPosition.y) - new Vector2(xOffset, 0);

            // Without an assigned prefab, each star loads it from the bundle, and the tween starts
            // in the load callback.
            if (starRes == null)
            {
                yield return AssetLoader.fromAB<GameObject>("Screen/Gacha/GachaStar.prefab").Subscribe(obj =>
                {
                    var rt = this.gameObject.Add(obj).GetComponent<RectTransform>();
                    LeanTween.move(rt, goalPos, 1f).setEase(LeanTweenType.easeOutCirc).setDelay(delayTime);

                }).AddTo(this);
            }
            else
            {
                var rectTransform = this.gameObject.Add(starRes).GetComponent<RectTransform>();
                // Moves to the goal over 1 s with easeOutCirc once the per-star delay has passed.
                LeanTween.move(rectTransform, goalPos, 1f).setEase(LeanTweenType.easeOutCirc).setDelay(delayTime);
            }
        }
     

        /// <summary>
        /// Nothing loads until the observable is subscribed, which SetupCore does through
        /// StartAsCoroutine. Assigning transform.parent keeps the light's world position.
        /// </summary>
        IObservable<GameObject> SetGuardianLight(string lightPrefabName)
        {
            return AssetLoader.fromAB<GameObject>(lightPrefabPath + lightPrefabName)
                .Do(obj =>
            {
                var instanceObj = Instantiate(obj);
                instanceObj.transform.parent = guardian.transform;
            });
        }

        /// <summary>
        /// Each id is mapped to LoadAsync, and WhenAll completes only after every load has
        /// completed.
        /// </summary>
        IObservable<Unit> PreloadEffectSE()
        {
            return new[] {
                SE_ID_NEW_GET
            }.Select(seId =>
             SingletonBase<SePlayer>.Instance.LoadAsync(seId)
        ).WhenAll();
        }

        /// <summary>
        /// Drops the model reference before the base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            guardian = null;

            base.OnDestroy();
        }
    }
}
