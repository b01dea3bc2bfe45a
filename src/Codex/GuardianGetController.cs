/*
 * Presents a newly obtained guardian. A GuardianId of 0 backs out of the screen. Otherwise it
 * loads the guardian's prefab from an asset bundle and instantiates it hidden, then on the next
 * frame asks the battle FX generator for an encounter effect. At 15% of the effect's clip length
 * it places the camera and guardian, shows the guardian, plays motion 4 and flies in one star per
 * rarity point. When motion 4 ends, effectEnd fires, and the next mouse press closes the screen.
 */
using System;
using System.Collections;
using Datapool.Staticdata;
using UniRx;
using UnityEngine;
using Unity.Linq;

namespace Codex
{
    public class GuardianGetController : ScreenBase
    {
        [SerializeField] private GameObject starRes;
        [SerializeField] private GameObject guardianGetCameraRes;

        public int GuardianId;

        private GameObject guardianGetCamera;

        public static readonly string LayerName = "PlayerGuardian";

        /// <summary>
        /// Created lazily by EffectEndAsObservable. BeforeInitializeScreen calls that method before
        /// the delayed motion callback uses the field directly.
        /// </summary>
        private Subject<Unit> effectEnd;

        public IObservable<Unit> EffectEndAsObservable()
        {
            return effectEnd ?? (effectEnd = new Subject<Unit>());
        }

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // Zero is treated as no guardian to show.
            if (GuardianId == 0)
            {
                SingletonBase<ScreenManager>.Instance.OnBackPressed();
                yield break;
            }

            var enemyGuardian = DatapoolFinderEx.findById(DATAPOOL.ROOT.Enemy_guardian, GuardianId);
            // A prefab named X becomes the bundle path ArtModels/Guardians/Prefab/X.prefab.
            string prefabName = enemyGuardian.prefab + ".prefab";

            AssetBundleDownloader.GetDownLoader()
                .GetAssetObject("ArtModels/Guardians/Prefab/" + prefabName,
                    obj => { OnLoadGuardianPrefab(Instantiate(obj), enemyGuardian); }, true);

            // Each effectEnd value starts polling every frame, and only the first left mouse press
            // after it goes back.
            EffectEndAsObservable()
                .SelectMany(_ => Observable.EveryUpdate().Where(__ => Input.GetMouseButtonDown(0)).First())
                .Subscribe(_ =>
                {
                    // After the effect ends, the screen closes on the next mouse press.
                    SingletonBase<ScreenManager>.Instance.OnBackPressed();
                })
                .AddTo(gameObject);
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        private void OnLoadGuardianPrefab(UnityEngine.Object obj, Enemy_guardian enemyGuardian)
        {
            // The guardian and its effect are put on the PlayerGuardian layer, which the
            // instantiated camera prefab is set up to work with.
            GameObject guardianObject = obj as GameObject;
            BattleStageUtils.ChangeGameObjectLayer(guardianObject, LayerName);

            guardianGetCamera = Instantiate(guardianGetCameraRes);

            var controller = guardianObject.AddComponent<PlayerGuardianController>();
            // The guardian stays hidden until the effect reaches the reveal time.
            controller.SetVisibility(false);

            // Starts the effect setup one frame after the load callback instead of inside it.
            Observable
                .NextFrame()
                .Subscribe(_ =>
                {
                    var fxGenerator = BattlePlayer.Instance.Controller3D.FxGenerator;

                    fxGenerator.CreateEncounterFx(controller, (go) =>
                    {
                        go.transform.position = controller.transform.position;
                        BattleStageUtils.ChangeGameObjectLayer(go, LayerName);

                        // The effect's length is taken from the first clip of its animator
                        // controller, and the effect object is destroyed when that time has
                        // passed.
                        var animClip = go.GetComponent<Animator>().runtimeAnimatorController.animationClips[0];
                        var effectTime = animClip.length;

                        Destroy(go, effectTime);

                        // For a 2 s effect clip, the guardian is revealed at 0.3 s.
                        var t = effectTime * 0.15f;

                        Observable
                            .Timer(System.TimeSpan.FromSeconds(t))
                            .Subscribe(x => {
                                if (guardianGetCamera != null)
                                {
                                    Vector3 trans = BattleStageUtils
                                        .GetNullPartsObject(guardianObject, NullPartsType.Center).transform.position;
                                    // Puts the camera behind the guardian's center on z by the
                                    // larger of 15 and the guardian's initial bounds depth. With a
                                    // depth of 20, the camera sits 20 units away.
                                    trans.z = trans.z + Mathf.Max(15.0f, controller.MyInitialBoundsSize.z);
                                    trans.x = -30;
                                    guardianGetCamera.transform.position = trans;
                                }

                                // The look target is the camera's position at the guardian's own
                                // height, so the guardian turns only around the vertical axis.
                                Vector3 lookat = guardianGetCamera.transform.position;
                                lookat.y = guardianObject.transform.position.y;

                                iTween.LookTo(guardianObject, lookat, 0.2f);

                                Vector3 sceneTran = guardianObject.transform.position;
                                sceneTran.x = -30;
                                guardianObject.transform.position = sceneTran;
                                controller.SetVisibility(true);
                                controller.PlayMotion(4, () =>
                                {
                                    effectEnd.OnNext(Unit.Default);
                                });

                                StartRealityStarMove(enemyGuardian);


                            }).AddTo(gameObject);


                    });

                }).AddTo(gameObject);
        }

        private void StartRealityStarMove(Enemy_guardian enemyGuardian)
        {
            // Starts one star coroutine per rarity point. A rarity of 0 creates no stars.
            for (int i = 0; i < enemyGuardian.rarity; i++)
            {
                StartCoroutine(CreateStar(i, enemyGuardian));
            }
        }

        IEnumerator CreateStar(int index, Enemy_guardian enemyGuardian)
        {
            // Delays are staggered by 0.1 s, and the last star gets 0.07 s more. For rarity 3 the
            // delays are 0, 0.1 and 0.27 s.
            float delayTime = index * 0.1f;

            if (index == enemyGuardian.rarity - 1)
            {
                delayTime += 0.07f;
            }

            RectTransform starCenter = gameObject.Child("StarCenterPos").GetComponent<RectTransform>();
            Vector2 starSize = starCenter.sizeDelta;
            float starWidth = starSize.x;
            // With a star width of 40 and rarity 3, the offsets are 60, 20 and -20. The goal x
            // values are therefore the center x minus 60, minus 20 and plus 20.
            float xOffset = starWidth * enemyGuardian.rarity / 2f - starWidth * index;
            Vector2 goalPos = new Vector2(starCenter.anchoredPosition.x,
                                  starCenter.anchoredPosition.y) - new Vector2(xOffset, 0);
            // Each star is instantiated under this screen and tweened from its prefab position to
            // the goal over 1 s with easeOutCirc.
            var rectTransform = gameObject.Add(starRes).GetComponent<RectTransform>();
            var move = LeanTween.move(rectTransform, goalPos, 1.0f).setEase(LeanTweenType.easeOutCirc).setDelay(delayTime); 
            yield break;
        }
    }
}
