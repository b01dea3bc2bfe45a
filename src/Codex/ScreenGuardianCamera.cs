/*
 * Frames a Unity camera on a guardian model, using the model's head and foot marker objects.
 * SetTargetGuardianModel must run before Start, because InitializeCamera reads the Animator list
 * that it fills. It stores the model and its data record, reads per-series camera overrides from
 * the data pool, and picks per-screen ratios. Start then launches InitializeCamera, which measures
 * the model, derives a base distance from the field of view and turns rendering on. UpdateCamera
 * puts a look-at helper between the top and bottom points and sets the camera a distance along
 * world +Z from it. It runs after initialization, after each offset setter, and every frame while
 * tracking is on.
 */
using Datapool;
using Datapool.Staticdata;
using UnityEngine;

namespace Codex
{
	/// <summary>
	/// 画面共通のガーディアンカメラ。
	/// 対象ガーディアンと、それを写すべきカメラを自動セットアップする。
	/// </summary>
	public class ScreenGuardianCamera : MonoBehaviour
	{
		/// <summary>
		/// Measurement result: size class, head-to-foot height, and the top and bottom points whose
		/// blend sets the look-at height.
		/// </summary>
		public struct GuardianSizeInfo
		{
			public GuardianSize size;
			public float height;
			public Vector3 topPos;
			public Vector3 bottomPos;
		}

		#region カメラのフィールド
		[SerializeField]
		private GameObject targetGuardianModel = null;

		/// <summary>
		/// Created in InitializeCamera and destroyed in OnDestroy; UpdateCamera does nothing while
		/// it is null.
		/// </summary>
		private GameObject camLookAtObject = null;
		private Camera camObject = null;
		private Vector3 camPosition = Vector3.zero;

		private Vector3 topPos;
		private Vector3 bottomPos;

		private float camDistanceStandard = 0;
		private float camDistanceAdjust = 0;
		private float camHeight = 0;
		private float camHorizontal = 0;
		/// <summary>
		/// These three offsets accumulate through the Set...Offset methods, and
		/// ResetCameraDistanceHeight sets them back to zero.
		/// </summary>
		private float camDistanceOffsetEachGuardian = 0;
		private float camHeightOffsetEachGuardian = 0;
		private float camHorizontalOffsetEachGuardian = 0;
		/// <summary>
		/// Floor for the camera height, chosen per screen and applied before
		/// CamHeightRatioEachScreen.
		/// </summary>
		private float CamHeightMin = 0;

		private float CamDistanceRatioEachScreen = 1.0f; //画面によってかけて調整する必要があるカメラの距離係数
		private float CamHeightRatioEachScreen = 1.0f; //画面によってかけて調整する必要があるカメラの高さ係数

		private bool isCameraTrackingGuardian = false;

		#endregion

		private Animator[] guardianAnimators;
		private Player_guardian sd = null;

		/// <summary>
		/// When a flag is set, the series record's value (in hundredths) replaces the computed
		/// distance, height or horizontal shift.
		/// </summary>
		private bool useSeriesInfoCameraDistance = false;
		private bool useSeriesInfoCameraHeight = false;
		private bool useSeriesInfoCameraHorizontal = false;

		private GuardianSize guardianSize;

		#region Monobehaviour Funcs
		private void Awake()
		{
			camObject = GetComponent<Camera>();
			// A mask of 0 draws no layers until InitializeCamera has measured the model and sets
			// the mask to -1.
			camObject.cullingMask = 0;
		}

		private System.Collections.IEnumerator Start()
		{
			if (targetGuardianModel != null)
			{
				// Runs as a separate coroutine, so Start itself finishes after yielding one frame.
				StartCoroutine(InitializeCamera(targetGuardianModel));
			}
			else
			{
				CodexUtil.ELog("targetGuardianModel is null.");
			}

			yield return null;
		}

		private System.Collections.IEnumerator InitializeCamera(GameObject guardian)
		{
			if (guardian == null)
			{
				CodexUtil.ELog("GetCameraLookAtTransError");
			}

			camLookAtObject = new GameObject("CamLookAtObject_" + guardian.name);
			// The distance formula below relies on this 30 degree vertical field of view.
			camObject.fieldOfView = 30.0f;

			//アニメーション初期化待ち
			if (guardianAnimators.Length > 0)
			{
				// Waits only on the first Animator, so the markers are read after animation has
				// set them up.
				while (!guardianAnimators[0].isInitialized)
				{
					yield return null;
				}
			}

			var skinMesh = guardian.GetComponentInChildren<SkinnedMeshRenderer>();

			if (skinMesh != null)
			{
				//頭、足位置を取得
				var info = GetGuardianSizeInfo(guardian);
				guardianSize = info.size;
				topPos = info.topPos;
				bottomPos = info.bottomPos;

				// Distance at which the full height fits the vertical view, d = (h/2)/tan(fov/2);
				// h=4 with fov 30 gives 2/0.268 ≈ 7.46. With no SkinnedMeshRenderer, topPos,
				// bottomPos and the distance keep their earlier values.
				camDistanceStandard = info.height * 0.5f / Mathf.Tan(camObject.fieldOfView * 0.5f * Mathf.Deg2Rad);
			}

			camObject.cullingMask = -1;

			UpdateCamera();
		}

		private void OnDestroy()
		{
			Destroy(camLookAtObject);
			camLookAtObject = null;
		}

		private void Update()
		{
			if (isCameraTrackingGuardian)
			{
				UpdateCamera();
			}
		}
		#endregion

		#region Public Funcs

		/// <summary>
		/// Static, so it needs no instance. If either marker is missing, height stays 0 and the
		/// size becomes Small. The top point takes the foot's x and z with the head's y, giving a
		/// vertical segment.
		/// </summary>
		public static GuardianSizeInfo GetGuardianSizeInfo(GameObject guardian)
		{
			GuardianSizeInfo info = new GuardianSizeInfo();

			if (guardian == null)
			{
				Debug.LogError("GetGuardianSizeInfo GuardianIsNull");
				return info;
			}

			var nullHead = BattleStageUtils.GetNullPartsObject(guardian, NullPartsType.Head);
			var nullFoot = BattleStageUtils.GetNullPartsObject(guardian, NullPartsType.Foot);

			if (nullHead != null && nullFoot != null)
			{
				info.topPos.x = nullFoot.transform.position.x;
				info.topPos.y = nullHead.transform.position.y;
				info.topPos.z = nullFoot.transform.position.z;

				info.bottomPos = nullFoot.transform.position;

				info.height = nullHead.transform.position.y - nullFoot.transform.position.y;
			}

			// Bounds are inclusive: 3.0 is Small, 3.5 Middle, 4.5 Large, 5.1 ExtraLarge.
			if (info.height <= 3)
			{
				info.size = GuardianSize.Small;
			}
			else if (info.height <= 4)
			{
				info.size = GuardianSize.Middle;
			}
			else if (info.height <= 5)
			{
				info.size = GuardianSize.Large;
			}
			else
			{
				info.size = GuardianSize.ExtraLarge;
			}

			CodexUtil.DLog($"GetGuardianSizeInfo {guardian.name} size={info.size} height={info.height}");
			return info;

		}

		/// <summary>
		/// Adds to the current offset and returns the distance after the screen ratio; the offset
		/// has no effect while the series distance is in use.
		/// </summary>
		public float SetCameraDistanceOffset(float offset)
		{
			camDistanceOffsetEachGuardian += offset;
			this.UpdateCamera();
			return GetTotalCameraDistance();
		}

		/// <summary>
		/// Returns the height after the CamHeightMin clamp and the screen ratio.
		/// </summary>
		public float SetCameraHeightOffset(float offset)
		{
			camHeightOffsetEachGuardian += offset;
			this.UpdateCamera();
			return camHeight;
		}

		public float SetCameraHorizontalOffset(float offset)
		{
			camHorizontalOffsetEachGuardian += offset;
			this.UpdateCamera();
			return camHorizontal;
		}

		public void ResetCameraDistanceHeight()
		{
			camDistanceOffsetEachGuardian = camHeightOffsetEachGuardian = camHorizontalOffsetEachGuardian = 0;
			// Re-reads the series record, so each flag can turn false again, either when sd is
			// null or when the value is zero.
			var prefabSeries = sd != null ? DatapoolFinderEx.findById<Prefab_series, string>(DATAPOOL.ROOT.Prefab_series, sd.prefab_series_name) : null;
			useSeriesInfoCameraDistance = prefabSeries != null && Mathf.Abs(prefabSeries.cam_d) > 0;
			useSeriesInfoCameraHeight = prefabSeries != null && Mathf.Abs(prefabSeries.cam_h) > 0;
			useSeriesInfoCameraHorizontal = prefabSeries != null && Mathf.Abs(prefabSeries.cam_horizontal) > 0;
			this.UpdateCamera();
		}

		/// <summary>
		/// sd must not be null, since its series name is read at once. Animators are set to
		/// AlwaysAnimate so they keep updating even when culled. The last argument turns on the
		/// per-frame UpdateCamera.
		/// </summary>
		public void SetTargetGuardianModel(GameObject guardian, Player_guardian sd, int screenId, bool isCameraTrackingGuardianHeight = false)
		{
			targetGuardianModel = guardian;
			this.sd = sd;
			var prefabSeries = DatapoolFinderEx.findById<Prefab_series, string>(DATAPOOL.ROOT.Prefab_series, sd.prefab_series_name);

			if (prefabSeries != null)
			{
				if (Mathf.Abs(prefabSeries.cam_d) > 0)
				{
					useSeriesInfoCameraDistance = true;
				}
				if (Mathf.Abs(prefabSeries.cam_h) > 0)
				{
					useSeriesInfoCameraHeight = true;
				}
				if (Mathf.Abs(prefabSeries.cam_horizontal) > 0)
				{
					useSeriesInfoCameraHorizontal = true;
				}
			}

			if (guardian != null)
			{
				guardianAnimators = guardian.GetComponentsInChildren<Animator>();
				for (int i = 0; i < guardianAnimators.Length; i++)
				{
					guardianAnimators[i].cullingMode = AnimatorCullingMode.AlwaysAnimate;
				}
			}

			// Each screen id gives a minimum height, a height ratio and a distance ratio. Unknown
			// ids log a warning and use 1 for all three.
			switch (screenId)
			{
				case 44:
				case 46:
				case 17:
				case 24:
					CamHeightMin = 1f;
					CamHeightRatioEachScreen = 0.9f;
					CamDistanceRatioEachScreen = 0.85f;
					break;
				case 25:
					CamHeightMin = 1.5f;
					CamHeightRatioEachScreen = 1.0f;
					CamDistanceRatioEachScreen = 1.0f;
					break;
				case 50:
					CamHeightMin = 1.5f;
					CamHeightRatioEachScreen = 1.0f;
					CamDistanceRatioEachScreen = 0.9f;
					break;
				case 16:
					CamHeightMin = 1.7f;
					CamHeightRatioEachScreen = 1.0f;
					CamDistanceRatioEachScreen = 1.0f;
					break;
				default:
					CodexUtil.WLog("SetTargetGuardianModel 未対応画面");
					CamHeightMin = 1f;
					CamHeightRatioEachScreen = 1f;
					CamDistanceRatioEachScreen = 1f;
					break;
			}


			// Uses whatever size class the field holds at this moment; InitializeCamera sets
			// guardianSize from the measurement.
			camDistanceAdjust = GetCameraDistanceAdjust(guardianSize);
			isCameraTrackingGuardian = isCameraTrackingGuardianHeight;
		}

		#endregion

		#region Private Funcs
		private void UpdateCamera()
		{
			if (camObject != null && camLookAtObject != null)
			{
				this.UpdateCameraLookAtObject();

				float totalCamDistance = GetTotalCameraDistance();

				// Only the position is set here; the camera's rotation is left as it is.
				camPosition = camLookAtObject.transform.position + Vector3.forward * totalCamDistance;
				camObject.transform.position = camPosition;
			}
		}

		private void UpdateCameraLookAtObject()
		{
			// A ratio of 0.5 puts the look point midway between the top and bottom points.
			var cameraHeightRatio = GetCameraHeightRatio();

			Vector3 look = Vector3.Lerp(topPos, bottomPos, cameraHeightRatio);

			// Needs sd to be set; the record is looked up again on every update.
			Prefab_series prefabSeries = DatapoolFinderEx.findById<Prefab_series, string>(DATAPOOL.ROOT.Prefab_series, sd.prefab_series_name);

			if (useSeriesInfoCameraHeight)
			{
				// Series values are in hundredths: cam_h 150 gives a height of 1.5.
				camHeight = prefabSeries.cam_h / 100f;
			}
			else
			{
				camHeight = look.y + camHeightOffsetEachGuardian;
			}

			if (useSeriesInfoCameraHorizontal)
			{
				camHorizontal = prefabSeries.cam_horizontal / 100f;
			}
			else
			{
				camHorizontal = camHorizontalOffsetEachGuardian;
			}

			// The series height is clamped too. For example, a height of 0.8 with min 1 and ratio
			// 0.9 gives 1 × 0.9 = 0.9.
			camHeight = Mathf.Max(camHeight, CamHeightMin);
			camHeight *= CamHeightRatioEachScreen;

			look.y = camHeight;
			look.x = look.x + camHorizontal;
			camLookAtObject.transform.position = look;
		}

		private float GetTotalCameraDistance()
		{
			float totalDistance = 0.0f;

			if (useSeriesInfoCameraDistance)
			{
				var prefabSeries = DatapoolFinderEx.findById<Prefab_series, string>(DATAPOOL.ROOT.Prefab_series, sd.prefab_series_name);
				totalDistance = prefabSeries.cam_d / 100f;
			}
			else
			{
				totalDistance = camDistanceStandard + camDistanceOffsetEachGuardian;
			}

			// Example: a standard distance of 7.46, no offset and a ratio of 0.85 give about 6.34.
			totalDistance *= CamDistanceRatioEachScreen;

			return totalDistance;
		}
		#endregion

		#region Adjust Distance Height
		/// <summary>
		/// Returns 0.5 for each of the four size classes and 0 for any other value.
		/// </summary>
		private float GetCameraHeightRatio()
		{
			float cameraHeightRatio = 0;

			switch (guardianSize)
			{
				case GuardianSize.ExtraLarge:
					cameraHeightRatio = 0.5f;
					break;
				case GuardianSize.Large:
					cameraHeightRatio = 0.5f;
					break;
				case GuardianSize.Middle:
					cameraHeightRatio = 0.5f;
					break;
				case GuardianSize.Small:
					cameraHeightRatio = 0.5f;
					break;
			}
			return cameraHeightRatio;
		}

		/// <summary>
		/// Returns 4 for Small, 1.5 for the other three classes, and 0 otherwise.
		/// </summary>
		private float GetCameraDistanceAdjust(GuardianSize size)
		{
			float distAdjust = 0;

			switch (size)
			{
				case GuardianSize.ExtraLarge:
					distAdjust = 1.5f;
					break;
				case GuardianSize.Large:
					distAdjust = 1.5f;
					break;

				case GuardianSize.Middle:
					distAdjust = 1.5f;
					break;
				case GuardianSize.Small:
					distAdjust = 4f;
					break;
			}
			return distAdjust;
		}
		#endregion
	}

}
