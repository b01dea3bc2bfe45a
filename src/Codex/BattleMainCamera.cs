/*
 * Keeps a battle camera's starting position, rotation, skybox tint and image-effect settings
 * (grayscale, motion blur, radial blur, color correction) so other code can read them back as
 * defaults. It also provides setters that switch those effects on or off and change their values.
 * Awake records the position and Start records the rest, so the Default* values stay zero until
 * Start has run. It can clone its whole GameObject into a child camera that draws only the
 * "OnUIFx" layer just below the UI canvas camera.
 */
using UnityEngine;
using System;
using UniRx;
using UniRx.Triggers;

using UnityStandardAssets.ImageEffects;

namespace Codex
{
    public class BattleMainCamera : MonoBehaviour
    {





		/// <summary>
		/// These are static readonly fields rather than const, so callers read the value at run
		/// time instead of compiling it in.
		/// </summary>
		public static readonly float LookUpBossCameraYPos = 0.5f;
		public static readonly float LookUpBossCameraXAngleMiddle = 0.5f;
		public static readonly float LookUpBossCameraXAngleLargeAndOver = -6.5f;


        /// <summary>
        /// Assigned in Start and null before then, so the Camera property cannot be used from
        /// another component's Awake.
        /// </summary>
        private Camera cam;
        private GameObject enemySideEffectUiLayerCameraGameObject;
        /// <summary>
        /// Set only when the cloned object's Start fires, so it stays null for a moment after
        /// CreateEnemySideEffectCamera returns.
        /// </summary>
        private BattleMainCamera enemySideUiLayerEffectCamera;
        public Camera Camera
        {
            get { return cam; }
        }
        public GameObject EnemySideUiLayerEffectCameraGameObject
        {
            get { return enemySideEffectUiLayerCameraGameObject; }
        }
        public BattleMainCamera EnemySideUiLayerEffectCamera
        {
            get { return enemySideUiLayerEffectCamera; }
        }


        // カメラへのエフェクト

        // グレースケールの各変数の初期値
        private float[] defaultGrayScaleLuminance;
        public float[] DefaultGrayScaleLuminance
        {
            get
            {
                // The value is null if Start found no CC_Grayscale or has not run yet. The error
                // is logged once and four zeros are cached, so later reads return that same zero
                // array without logging again.
                if (defaultGrayScaleLuminance == null)
                {
                    CodexUtil.ELog("NotInitializedError");
                    defaultGrayScaleLuminance = new float[4];
                }
                return defaultGrayScaleLuminance;
            }
        }
        // 戻るモーションブラー量
        private float defaultMotionBlurAmount;
        public float DefaultMotionBlurAmount
        {
            get { return defaultMotionBlurAmount; }
        }
        // モーションブラーコンポーネント
        private MotionBlur motionBlur;

        // ラジアルブラーコンポーネント
        private CC_RadialBlur radialBlur;
        private float defaultRadialBlurAmount;
        public float DefaultRadialBlurAmount
        {
            get { return defaultRadialBlurAmount; }
        }

		private Vector3 cameraRotationAngle;
		public Vector3 CameraRotationAngle { set { cameraRotationAngle = value; } get{ return cameraRotationAngle; } }
		private Vector3 defaultRotationAngle;
		public Vector3 DefaultRotationAngle{ get{ return defaultRotationAngle; } }
		private Vector3 defaultCameraPos;
		public Vector3 GetDefaultCameraPos(){ return defaultCameraPos; }

        // スカイボックスの初期状態
        private Color defaultSkyBoxColor;
        public Color DefaultSkyBoxColor
        {
            get { return defaultSkyBoxColor; }
        }

        // 色補正の各変数の初期値
        public struct ColorCompensationParam
        {
            [Range(-100f,100f)]public float brightness;
			[Range(-100f,100f)]	public float contrast;
			[Range( 0f, 1f )] public float redCoeff;
			[Range( 0f, 1f )] public float greenCoeff;
			[Range( 0f, 1f )] public float blueCoeff;
			[Range( 0.1f, 9.9f )] public float gamma;

        }
        /// <summary>
        /// Start copies the three coefficients, contrast and gamma from CC_BrightnessContrastGamma,
        /// and brightness keeps the struct default of 0.
        /// </summary>
        private ColorCompensationParam defaultColorCompensation = new ColorCompensationParam();
        public ColorCompensationParam DefaultColorCompensation
        {
            get { return defaultColorCompensation; }
        }

        void Awake()
        {
            // Taken in Awake, ahead of this component's Start, so it holds the position the object
            // had when it was created or loaded.
            defaultCameraPos = this.gameObject.transform.position;
        }
        // Use this for initialization
        void Start ()
        {
            // グレースケールの初期値を格納
            CC_Grayscale grayScale = this.gameObject.GetComponent<CC_Grayscale>();
            if( grayScale != null )
            {
                defaultGrayScaleLuminance = new float[4];
                defaultGrayScaleLuminance[0] = grayScale.redLuminance;
                defaultGrayScaleLuminance[1] = grayScale.greenLuminance;
                defaultGrayScaleLuminance[2] = grayScale.blueLuminance;
                defaultGrayScaleLuminance[3] = grayScale.amount;
            }

            // モーションブラー量
            motionBlur = this.gameObject.GetComponent<MotionBlur>();
            if( motionBlur != null )
            {
                defaultMotionBlurAmount = motionBlur.blurAmount;
            }

            // ラジアルブラー量
            radialBlur = this.gameObject.GetComponent<CC_RadialBlur>();
            if( radialBlur != null )
            {
                defaultRadialBlurAmount = radialBlur.amount;
            }

            cam = GetComponent<Camera>();

			// The chained assignment makes the live angle and the default angle start equal. The
			// setter can later change the live one while the default stays put.
			CameraRotationAngle = 
			defaultRotationAngle = this.GetComponent<Camera>().gameObject.transform.eulerAngles;

            // 現在の色補正パラメータ値を格納
            var colorCompensation = GetComponent<CC_BrightnessContrastGamma>();
            if (colorCompensation != null)
            {
				var cc_bcg = colorCompensation;
				defaultColorCompensation.blueCoeff = cc_bcg.blueCoeff;
				defaultColorCompensation.redCoeff = cc_bcg.redCoeff;
				defaultColorCompensation.greenCoeff = cc_bcg.greenCoeff;
				defaultColorCompensation.contrast = cc_bcg.contrast;
				defaultColorCompensation.gamma = cc_bcg.gamma;
            }
        }

        // スカイボックスの変更
        public void SetSkyBoxMaterial(Material mat)
        {
            if (mat == null)
            {
                CodexUtil.ELog("SetSkyBoxMaterialError");
                return;
            }
            var skyboxComponent = GetComponent<Skybox>();
            skyboxComponent.material = mat;
            // The tint is read only when the new material's shader has a _Tint property; otherwise
            // the previous defaultSkyBoxColor is kept.
            if (skyboxComponent.material.HasProperty("_Tint"))
            {
                defaultSkyBoxColor = skyboxComponent.material.GetColor("_Tint");
            }
        }

        // Update is called once per frame
        void Update ()
        {
			
        }

        /// <summary>
        /// Instantiate copies every component, including this BattleMainCamera, so the clone runs
        /// its own Awake and Start and records its own defaults. Calling this again replaces the
        /// earlier clone.
        /// </summary>
        public void CreateEnemySideEffectCamera()
        {
            if (enemySideEffectUiLayerCameraGameObject != null)
            {
                // Detach before Destroy, because Destroy waits until the end of the frame. Without
                // this step the old clone would still be a child when Instantiate copies this
                // object, and it would be duplicated inside the new clone.
                enemySideEffectUiLayerCameraGameObject.transform.parent = null;
                GameObject.Destroy(enemySideEffectUiLayerCameraGameObject);
            }

            enemySideEffectUiLayerCameraGameObject = GameObject.Instantiate(gameObject) as GameObject;
            enemySideEffectUiLayerCameraGameObject.name = gameObject.name + "_enemySideEffectUiLayer";
            var t = enemySideEffectUiLayerCameraGameObject.AddComponent<ObservableEventTrigger>();
            // The camera settings are applied from the clone's Start, after its components exist.
            // AddTo ends the subscription when this camera's object is destroyed.
            t.StartAsObservable().Subscribe(_ =>
            {
                enemySideUiLayerEffectCamera = EnemySideUiLayerEffectCameraGameObject.GetComponent<BattleMainCamera>();

                // The depth is 0.1 below the canvas camera, so this camera draws just before the
                // UI; for example, a canvas camera at depth 10 gives 9.9. Clearing only depth
                // keeps the image already drawn underneath.
                enemySideUiLayerEffectCamera.Camera.depth = ScreenManager.Instance.CachedCanvas.worldCamera.depth - 0.1f;
                enemySideUiLayerEffectCamera.Camera.clearFlags = CameraClearFlags.Depth;
                // A single-layer mask: if the layer index is 8, the mask is 1 << 8 = 256.
                enemySideUiLayerEffectCamera.Camera.cullingMask = 1 << LayerMask.NameToLayer("OnUIFx");

            }).AddTo(this.gameObject);
            // Parenting is done after cloning so the copy does not contain itself, and from then
            // on it follows this camera's transform.
            enemySideEffectUiLayerCameraGameObject.transform.parent = gameObject.transform;
        }


        // モーションブラー ON/OFF
        public void SetMotionBlur(bool isBlurEnable)
        {
            // This setter logs and returns when no MotionBlur is found, while SetMotionBlurAmount
            // ignores that case without logging.
            if (motionBlur == null)
            {
                CodexUtil.ELog("BlurNotFound");
                return;
            }
            motionBlur.enabled = isBlurEnable;
        }

        // モーションブラーの量
        public void SetMotionBlurAmount(float amount)
        {
            if (motionBlur != null)
            {
                motionBlur.blurAmount = amount;
            }
        }

        CC_RadialBlur GetRadialBlur(int index)
        {
            // GetComponents returns every CC_RadialBlur on the object in component order, so index
            // picks one of them; the radialBlur field records only the first.
            var components = GetComponents<CC_RadialBlur>();

            // A negative or too-large index gives null, for example index 2 when only two
            // components are attached.
            if (components == null || index < 0 || index >= components.Length)
            {
                return null;
            }

            return components[index];
        }

        // ラジアルブラー ON/OFF
        public void SetRadialBlur(bool isEnable, int index)
        {
            CC_RadialBlur blur = GetRadialBlur(index);

            if (blur != null)
            {
                blur.enabled = isEnable;
            }
            else
            {
                Debug.LogError("BlurIsNull " + index);
            }
        }
        // ラジアルブラーの量
        public void SetRadialBlurAmount(float amount, int index)
        {
            // The index must match an attached component, because GetRadialBlur returns null when
            // it is out of range.
            CC_RadialBlur blur = GetRadialBlur(index);
            blur.amount = amount;
        }

        // ラジアルブラーの中心
        public void SetRadialBlurCenter(Vector2 center, int index)
        {
            CC_RadialBlur blur = GetRadialBlur(index);
            blur.center = center;
        }

        // グレースケール
        public void SetGrayScale(bool isEnable, float r, float g, float b, float amount)
        {
            // The component is looked up on each call, not cached. To restore it, pass
            // DefaultGrayScaleLuminance[0] to [3] as r, g, b and amount.
            CC_Grayscale grayScale = this.gameObject.GetComponent<CC_Grayscale>();
            if (grayScale == null)
            {
                CodexUtil.ELog("GrayScaleNotFound");
                return;
            }
            grayScale.enabled = isEnable;
            grayScale.redLuminance = r;
            grayScale.greenLuminance = g;
            grayScale.blueLuminance = b;
            grayScale.amount = amount;
        }

        // 色補正
        public void SetBrightnessContrastGamma(bool isEnable, ColorCompensationParam newParam)
        {
            // A missing component is ignored without logging. All six fields are written,
            // including brightness, and enabled is set last.
            var colorCompensation = GetComponent<CC_BrightnessContrastGamma>();
            if (colorCompensation != null)
            {
                var cc_bcg = colorCompensation;
                cc_bcg.blueCoeff = newParam.blueCoeff;
                cc_bcg.redCoeff = newParam.redCoeff;
                cc_bcg.greenCoeff = newParam.greenCoeff;
                cc_bcg.contrast = newParam.contrast;
                cc_bcg.gamma = newParam.gamma;
                cc_bcg.brightness = newParam.brightness;
                colorCompensation.enabled = isEnable;
            }
        }
    }

}   // namespace Codex
