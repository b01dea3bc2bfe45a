/*
 * Screen effect that loads two textures from asset bundles and wires them in before starting its
 * animation. Start loads a render texture for the particle camera and background, then a particle
 * texture for three particle renderers. If either load fails, it logs the error and destroys the
 * effect. OnSwapScene restarts the animation after the next screen request or a one-second timer.
 * OnStopAnimation fires the callbacks registered through AnyAction once. onAnimationEnd destroys
 * the effect at the first end of the animation.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

namespace Codex
{
    public class DiveEffect : ScreenEffectBase
    {
        [SerializeField]
        private UnityAnimationBase Anim;
        [SerializeField]
        private Camera particleCamera;
        [SerializeField]
        private RawImage BG;
        [SerializeField]
        private SpriteRenderer spRender;

        [SerializeField]
        private ParticleSystemRenderer[] pSystems;
        private ObservableYieldInstruction<Texture> loadRenderTex;
        private ObservableYieldInstruction<Texture> loadPaticleTex;

        /// <summary>
        /// Collects AnyAction callbacks. OnStopAnimation completes it, so callbacks registered
        /// after that never run and a second stop emits nothing.
        /// </summary>
        private Subject<Unit> anyAct = new Subject<Unit>();

        private IEnumerator Start()
        {
            loadRenderTex = AssetLoader.fromAB<Texture>("Screen/GuardianScreen/Detail/Detail_BG_Particle.renderTexture").ToYieldInstruction();
            yield return loadRenderTex;

            // On a failed load the coroutine stops, so the animator is never enabled.
            if (loadRenderTex.HasError)
            {
                CodexUtil.ELog(string.Format("{0}", loadRenderTex.Error));
                loadRenderTex.Dispose();
                Destroy(gameObject);
                yield break;
            }

            if (loadRenderTex.HasResult)
            {
                // The cast gives null if the loaded texture is not a RenderTexture, while BG still
                // receives the texture.
                particleCamera.targetTexture = loadRenderTex.Result as RenderTexture;
                BG.texture = loadRenderTex.Result;
            }

            loadPaticleTex = AssetLoader.fromAB<Texture>("IMG/Particle/g_detail_ball.png").ToYieldInstruction();
            yield return loadPaticleTex;

            if (loadPaticleTex.HasError)
            {
                CodexUtil.ELog(string.Format("{0}", loadPaticleTex.Error));
                loadPaticleTex.Dispose();
                Destroy(gameObject);
                yield break;
            }

            if (loadPaticleTex.HasResult)
            {
                // Requires pSystems to hold at least three renderers.
                pSystems[0].material.mainTexture = loadPaticleTex.Result;
                pSystems[1].material.mainTexture = loadPaticleTex.Result;
                pSystems[2].material.mainTexture = loadPaticleTex.Result;
            }

            // Enabled last so the animation only starts once both textures are assigned.
            Anim.animator.enabled = true;
        }

        /// <summary>
        /// FirstOrDefault completes after the first end signal, and Destroy runs in Do just before
        /// it passes through.
        /// </summary>
        public override IObservable<Unit> onAnimationEnd()
        {
            return Anim.onEndAnimation().Do(_ =>
            {
                Destroy();
            }).AsUnitObservable().FirstOrDefault();
        }

        public void OnSwapScene()
        {
            // Null when Argument is not a boxed int, which sends control to the timer branch.
            int? iArg = Argument as int?;
            if (iArg != null)
            {
                int mapId = iArg.Value;
                // Requests screen 15 with the map id and restarts the animation when that request
                // emits.
                SingletonBase<ScreenManager>.Instance.SetNextScreen(15, mapId).Do(_ =>
                {
                    Anim.ReStart();
                }).Subscribe().AddTo(gameObject);
            }
            else
            {
                // Without a map id, a one-second wait stands in for the screen request before
                // restarting.
                Observable.Timer(TimeSpan.FromSeconds(1)).Do(_ =>
                {
                    Anim.ReStart();
                }).Subscribe().AddTo(gameObject);
            }
        }

        public override void AnyAction(Action act)
        {
            if (null != act)
            {
                anyAct.Subscribe(_ =>
                {
                    act.Invoke();
                }).AddTo(gameObject);
            }
        }

        public void OnStopAnimation()
        {
            Anim.Pose();
            // Emits once and then completes, so registered callbacks run at most one time.
            anyAct.OnNext(Unit.Default);
            anyAct.OnCompleted();
        }

        protected override void OnDestroy()
        {
            // Either instruction is still null if the object is destroyed before Start reaches
            // that load.
            if (loadRenderTex != null)
                loadRenderTex.Dispose();
            if (loadPaticleTex != null)
                loadPaticleTex.Dispose();

            base.OnDestroy();
        }
    }
}
