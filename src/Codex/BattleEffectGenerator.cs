/*
 * Spawns and places battle visual effects (encounter, attack and hit prefabs) and drives the
 * battle camera and scene lighting around them. Start captures the map's tagged lights, ambient
 * intensity, skybox tint and fog color. Every later lighting tween scales from or returns to those
 * captured values, so Start must run before any of them. GenerateHitEffectGameObject is the
 * central coroutine: it loads a hit prefab and turns the camera toward the defender. It then
 * places the effect through SetEffectViewSetting, may start blur, color correction and background
 * dimming, and plays the camera works from GetHitCameraWorkList through ApplyCameraWork. Table
 * lookups go through DATAPOOL.ROOT with string keys; hit effects and their parameters fall back to
 * entry "1".
 */
using jalraren.battle.v20150427;
using Datapool.Staticdata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using Unity.Linq;
using DG.Tweening;

namespace Codex
{
	public class BattleEffectGenerator : MonoBehaviour
	{
		/// <summary>
		/// Objects tagged "MapLight", found once in Start. The two arrays below are filled in the
		/// same order and length, so all three must stay index-aligned.
		/// </summary>
		private GameObject[] directionalLightsForMap;

		/// <summary>
		/// Light colors captured in Start. An entry keeps the default all-zero color when its
		/// object had no Light component.
		/// </summary>
		private UnityEngine.Color[] originLightColorsForMap;

		/// <summary>
		/// Light intensities captured in Start. Restore methods tween back to these values, and the
		/// dimming methods scale down from them.
		/// </summary>
		private float[] originLightIntensityForMap;

		/// <summary>
		/// Ambient intensity captured in Start. Background light correction multiplies it, and
		/// RestoreAllEnvColor tweens back to it.
		/// </summary>
		private float originalAmbientIntensity;

		/// <summary>
		/// Baseline skybox tint taken from the battle camera's DefaultSkyBoxColor rather than read
		/// from the skybox material.
		/// </summary>
		private UnityEngine.Color originalSkyBoxColor;

		/// <summary>
		/// Fog color captured in Start. It is scaled by background light correction and reassigned
		/// at once by RestoreAllEnvColor.
		/// </summary>
		private UnityEngine.Color originFogColor;

		/// <summary>
		/// Folder prefix for effect bundles. Hit and attack paths append the prefab name plus
		/// ".prefab"; encounter names already carry the extension.
		/// </summary>
		public static readonly string EffectPrefabPath = "ArtModels/effect/Prefab/";

		/// <summary>
		/// Layer given to effects drawn in the UI-side view by SetEffectViewSetting (graphics 5, 6
		/// and 9 to 14).
		/// </summary>
		public static readonly string OnUIFxLayer = "OnUIFx";

		/// <summary>
		/// Seconds taken by every tween started in ApplyAbilityLightFx.
		/// </summary>
		public static readonly float LightColorRestoreSpanAfterAbilityUse = 1f;

		/// <summary>
		/// Seconds for the camera to tween back to its captured transform after hit camera works,
		/// used only when playCamerawork is set.
		/// </summary>
		public static readonly float CamWorkTransformRestoreDuration = 0.2f;

		/// <summary>
		/// Also used as the ease for the position return in ApplyPointCameraAtTargetEnemy.
		/// </summary>
		public static readonly Ease CamWorkTransformRestoreEaseType = Ease.OutQuad;

		/// <summary>
		/// Cached in Start. GetPlayerEffectPos projects through it, and UI-side effects are turned
		/// to face it.
		/// </summary>
		private GameObject playerSideEffectCamera;

		/// <summary>
		/// PrepareApplyCameraWork uses this both as the move duration and as the wait, so the
		/// coroutine ends when the move does.
		/// </summary>
		private readonly float ApplyCameraWorkTransitionTime = 0.5f;

		/// <summary>
		/// Takes the baseline snapshots. It reads BattlePlayer.Instance, so the battle controller
		/// and camera must already exist when this component starts.
		/// </summary>
		private void Start()
		{
			originalAmbientIntensity = RenderSettings.ambientIntensity;
			directionalLightsForMap = GameObject.FindGameObjectsWithTag("MapLight");
			originLightColorsForMap = new UnityEngine.Color[directionalLightsForMap.Length];
			originLightIntensityForMap = new float[directionalLightsForMap.Length];
			for (int i = 0; i < directionalLightsForMap.Length; i = i + 1)
			{
				// Lights without a Light component are only logged. Their slots keep a zero color
				// and zero intensity, and later loops still visit them.
				UnityEngine.Light lightComponent = directionalLightsForMap[i].GetComponent<UnityEngine.Light>();
				if (lightComponent == null)
				{
					CodexUtil.ELog("Light Component NotFound");
				}
				else
				{
					// Copies the color channel by channel into a new struct, so later changes to
					// the light do not alter the snapshot.
					originLightColorsForMap[i] = new UnityEngine.Color(lightComponent.color.r, lightComponent.color.g, lightComponent.color.b, lightComponent.color.a);
					originLightIntensityForMap[i] = directionalLightsForMap[i].GetComponent<UnityEngine.Light>().intensity;
				}
			}
			originalSkyBoxColor = BattlePlayer.Instance.Controller3D.BattleCamera.DefaultSkyBoxColor;
			originFogColor = RenderSettings.fogColor;
			playerSideEffectCamera = BattlePlayer.Instance.Controller3D.PlayerSideEffectCamera;
		}

		/// <summary>
		/// Picks one of four encounter prefabs by the guardian's measured size. Any other size
		/// leaves the name empty, so the request is made with the bare folder prefix.
		/// </summary>
		public void CreateEncounterFx(GuardianController guardian, Action<GameObject> onLoad)
		{
			string encounterFPath = string.Empty;

			ScreenGuardianCamera.GuardianSizeInfo guardianSizeInfo = ScreenGuardianCamera.GetGuardianSizeInfo(guardian.gameObject);
			switch (guardianSizeInfo.size)
			{
			case GuardianSize.Small:
				encounterFPath = "encounter_s.prefab";
				break;
			case GuardianSize.Middle:
				encounterFPath = "encounter_m.prefab";
				break;
			case GuardianSize.Large:
				encounterFPath = "encounter_l.prefab";
				break;
			case GuardianSize.ExtraLarge:
				encounterFPath = "encounter_xl.prefab";
				break;
			}
			// The cache hands back an instance through the callback; onLoad is called with
			// whatever the cache delivers, including a null.
			BattleResourceCache.Instance().GetCachedPrefabObjectInstance(EffectPrefabPath + encounterFPath, delegate(GameObject obj)
			{
				onLoad(obj);
			});
		}

		/// <summary>
		/// An unknown id logs a warning and falls back to entry "1". A null stored in the table is
		/// logged but still returned, so callers must handle null.
		/// </summary>
		public static Hiteffect GetHitEffect(string hitEffectId)
		{
			Hiteffect result = null;
			if (!DATAPOOL.ROOT.HitEffect.TryGetValue(hitEffectId, out result))
			{
				CodexUtil.WLog("HitEffectError:" + hitEffectId);
				result = (DATAPOOL.ROOT.HitEffect["1"]);
			}
			if (result == null)
			{
				CodexUtil.ELog("HitEffectIsNull");
			}
			return result;
		}

		/// <summary>
		/// Same lookup and fallback as GetHitEffect, but for parameter entries.
		/// ApplyHitEffectSpecialFx passes the numeric parameter id converted to a string.
		/// </summary>
		public static Hiteffectparameter GetHitEffectParameter(string hitEffectParamId)
		{
			Hiteffectparameter result = null;
			if (!DATAPOOL.ROOT.Hiteffectparameter.TryGetValue(hitEffectParamId, out result))
			{
				CodexUtil.WLog("HitEffectError:".Color(Color.red) + hitEffectParamId);
				result = (DATAPOOL.ROOT.Hiteffectparameter["1"]);
			}
			if (result == null)
			{
				CodexUtil.ELog("HitEffectIsNull".Color(Color.red));
			}
			return result;
		}

		/// <summary>
		/// Loads the prefab named by the battlefield's yotyou entry: battlefield setting by index,
		/// then the yotyou row by setting.yotyou_id. A missing row at either step is logged and
		/// nothing loads.
		/// </summary>
		public void CreateYotyouObject(int battleFieldIndex)
		{
			Battlefieldsetting setting = DATAPOOL.ROOT.Battlefieldsetting.findById(battleFieldIndex);
			if (setting == null)
			{
				CodexUtil.ELog(string.Format("setting is Null [ID]:{0}", battleFieldIndex));
				return;
			}
			Yotyou_list yotyouData = DATAPOOL.ROOT.Yotyou_list.findById(setting.yotyou_id);
			if (yotyouData == null)
			{
				CodexUtil.ELog(string.Format("yotyoudata is Null [yotyou_id]:{0}", setting.yotyou_id));
				return;
			}
			// AddTo ties the subscription to this GameObject, so the load callback is dropped if
			// the generator is destroyed first.
			AssetLoader.loadPrefab(yotyouData.prefab).Subscribe(delegate(GameObject go)
			{
				// effect_space 0 places a plain scene instance and refreshes its shaders. Any
				// other value adds the prefab under the screen canvas with a DestroyComponent
				// attached.
				if (yotyouData.effect_space == 0)
				{
					GameObject obj = UnityEngine.Object.Instantiate(go);
					AssetBundleDownloader.RefreshShaders(obj);
					return;
				}
				GameObject gameObject = SingletonBase<ScreenManager>.Instance.canvasObject.Add(go, TransformCloneType.KeepOriginal);
				gameObject.SafeAddComponent<DestroyComponent>();
			}).AddTo(base.gameObject);
		}

		/// <summary>
		/// Runs one hit effect from start to finish. It resolves the prefab, starts the camera
		/// turn, loads and reveals the effect, waits for particles and the turn, plays the hit
		/// camera works in sequence, and can tween the camera back. The coroutine ends early when
		/// no prefab name is set, when the bundle is missing or when the load fails.
		/// </summary>
		public IEnumerator GenerateHitEffectGameObject(GameObject defenderObject, Hiteffect hitEffect, bool toEnemy, bool playCamerawork)
		{
			string hitEffectFPath = null;
			// prefab_name1 wins over prefab_name2. When both are null the coroutine ends without
			// doing anything.
			if (hitEffect.prefab_name1 != null)
			{
				hitEffectFPath = hitEffect.prefab_name1;
			}
			else if (hitEffect.prefab_name2 != null)
			{
				hitEffectFPath = hitEffect.prefab_name2;
			}
			if (hitEffectFPath == null)
			{
				yield break;
			}
			// For example, a name "abc" becomes "ArtModels/effect/Prefab/abc.prefab", and that
			// full path is checked against the downloaded bundles.
			hitEffectFPath = EffectPrefabPath + hitEffectFPath + ".prefab";
			bool flag = AssetBundleDownloader.GetDownLoader().ExistsAssetBundle(hitEffectFPath);
			if (!flag)
			{
				CodexUtil.WLog("HitEffect PrefabNotFound " + hitEffectFPath);
				yield break;
			}
			List<Coroutine> waitForParticles = new List<Coroutine>();
			GameObject effectObejct = null;
			UnityEngine.Camera battleCamera = BattlePlayer.Instance.Controller3D.BattleCamera.Camera;
			// Position and rotation captured here are the targets for the camera's final return at
			// the end of the coroutine.
			Vector3 originCamPos = battleCamera.transform.position;
			Quaternion originCamRotation = default(Quaternion);
			// The rotation is read from the Camera's own transform when toEnemy is true, and from
			// the BattleCamera component's transform otherwise.
			if (toEnemy)
			{
				originCamRotation = battleCamera.transform.rotation;
			}
			else
			{
				originCamRotation = BattlePlayer.Instance.Controller3D.BattleCamera.transform.rotation;
			}

			// Started before the load so the camera turn runs while the asset is still loading.
			Coroutine applyCameraPoint = StartCoroutine(ApplyPointCameraAtTargetEnemy(battleCamera, hitEffect, originCamRotation, originCamPos, defenderObject));

			// The Subject turns the callback-based load into something the coroutine can wait on.
			// Both success and error call OnCompleted, so the wait below always resumes.
			Subject<Unit> loadWait = new Subject<Unit>();
			AssetLoader.loadPrefab(hitEffectFPath).Subscribe(delegate (GameObject go)
			{
				effectObejct = go;
				AssetBundleDownloader.RefreshShaders(effectObejct);
				// Kept inactive until it is placed, so it does not show at its prefab position for
				// a frame.
				effectObejct.SetActive(false);
				loadWait.OnNext(Unit.Default);
				loadWait.OnCompleted();
			}, delegate (Exception ex)
			{
				CodexUtil.ELog("HitEffect Load Error " + hitEffectFPath + "\n" + ex.Message);
				loadWait.OnCompleted();
			}).AddTo(gameObject);

			yield return loadWait.StartAsCoroutine();
			// Still null means the load failed; the error was logged in the error callback.
			if (effectObejct == null)
			{
				yield break;
			}

			// Activation, generator start, particle wait registration, placement and special
			// effects all happen together inside this one delegate.
			Dispatcher.Perform(delegate
			{
				effectObejct.SetActive(true);
				PrefabGenerator[] prefabGenerators = effectObejct.GetComponentsInChildren<PrefabGenerator>();
				if (!prefabGenerators.NullOrEmpty())
				{
					prefabGenerators.ForEach(delegate (PrefabGenerator x)
					{
						x.EffectStart();
					});
				}

				// WaitForParticle.Invoke returns a Coroutine, which is stored so the loop below
				// can wait on it.
				waitForParticles.Add(effectObejct.AddComponent<WaitForParticle>().Invoke());
				SetEffectViewSetting(effectObejct, defenderObject, hitEffect.ge_graphic, hitEffect.ge_null, hitEffect.ge_scale, toEnemy);

				// A parameter id of 0 means the hit has no blur, color correction or background
				// light change.
				if (hitEffect.hiteffect_param_id != 0)
				{
					ApplyHitEffectSpecialFx(toEnemy, hitEffect, defenderObject, effectObejct);
				}
			});

			// The body runs once and ends with the break at the bottom. It only groups the
			// sequential waits.
			while (true)
			{
				yield return null;
				// Waits on the first non-null particle coroutine, then leaves the foreach.
				foreach (Coroutine i in waitForParticles)
				{
					if (i == null)
					{
						continue;
					}
					yield return i;
					break;
				}
				yield return null;
				// Waits for the point-camera coroutine, which may still be turning the camera
				// back.
				if (applyCameraPoint != null)
				{
					yield return applyCameraPoint;
				}

				// Camera works play one after another in slot order, and each applies its own
				// delay first. GetHitCameraWorkList already drops zero ids, so the id check is a
				// guard.
				List<CameraWorkInfo> camList = GetHitCameraWorkList(hitEffect);
				foreach (CameraWorkInfo cam in camList)
				{
					if (cam.CamWorkId == 0)
					{
						break;
					}
					Coroutine applyCameraWorkCoroutine;

					applyCameraWorkCoroutine = StartCoroutine(ApplyCameraWork(cam, BattlePlayer.Instance.Controller3D.BattleCamera.Camera));
					if (applyCameraWorkCoroutine != null)
					{
						yield return applyCameraWorkCoroutine;
					}
				}
				if (playCamerawork)
				{
					// Tweens the camera back to the captured position and rotation over
					// CamWorkTransformRestoreDuration with CamWorkTransformRestoreEaseType.
					Coroutine recoverCameraTransformProcessing = JALRARENUtil.DOTweenTransProcessing(battleCamera.transform, originCamPos, originCamRotation, CamWorkTransformRestoreDuration, CamWorkTransformRestoreEaseType);
					if (recoverCameraTransformProcessing != null)
					{
						yield return recoverCameraTransformProcessing;
					}
				}
				// Polls the stored particle coroutines once per frame. flag2 takes IsNull() of the
				// first non-null slot. When that is false, the slot is cleared and another pass
				// runs; the loop exits once a pass sees no slot reporting false.
				bool flag2 = false;
				while (!flag2)
				{
					flag2 = true;
					yield return null;
					Action act = null;
					for (int j = 0; j < waitForParticles.Count; j = j + 1)
					{
						Coroutine wfp = waitForParticles[j];
						if (!(wfp == null))
						{
							flag2 = wfp.IsNull();
							if (!flag2)
							{
								// The delegate runs after the for loop breaks, while j still holds
								// the index where it broke, so the slot that was just checked is
								// the one cleared.
								act = delegate()
								{
									waitForParticles[j] = null;
								};
								break;
							}
						}
					}
					if (act != null)
					{
						act();
					}
				}
				break;
			}
		}

		/// <summary>
		/// Turns the camera toward the enemy, holds, then turns and moves it back. For example,
		/// start 0.3, keep 0.5 and end 0.2 turn the camera over 0 to 0.3, begin the return at 0.8
		/// and finish at 1.0. A flag of 0 or any null argument skips everything.
		/// </summary>
		static IEnumerator ApplyPointCameraAtTargetEnemy(UnityEngine.Camera battleCamera, Hiteffect hitEffect, Quaternion originCamRotation, Vector3 originCamPos, GameObject enemy)
		{
			if (battleCamera == null || hitEffect == null || enemy == null || hitEffect.ae_pe_def_point_camera == 0)
			{
				yield break;
			}
			float startDuration = hitEffect.ae_pe_def_point_camera_start_span;
			float keepDuration = hitEffect.ae_pe_def_point_camera_span;
			float endDuration = hitEffect.ae_pe_def_point_camera_end_span;
			// The look target uses the camera's own height, so the turn stays horizontal and does
			// not tilt toward the enemy's height.
			Vector3 lookAtPos = new Vector3(enemy.transform.position.x, battleCamera.transform.position.y, enemy.transform.position.z);
			battleCamera.transform.DOLookAt(lookAtPos, startDuration, AxisConstraint.None).SetEase(Ease.InQuad);
			yield return new WaitForSeconds(startDuration + keepDuration);
			battleCamera.transform.DORotateQuaternion(originCamRotation, endDuration).SetEase(Ease.InQuad);
			// Moves back to the captured position as well, undoing any movement made by others
			// during the wait.
			battleCamera.transform.DOMove(originCamPos, endDuration).SetEase(CamWorkTransformRestoreEaseType);
			yield return new WaitForSeconds(endDuration);
		}

		/// <summary>
		/// Radial blur on one blur slot of the given camera, chosen by the defender guardian's
		/// index. After pe_blur_delay (used for both directions), the blur ramps 0 to amount over
		/// the start span, holds for the span, then ramps down over the end span and resets. For
		/// example, delay 0.1, start 0.2, span 0.5 and end 0.3 peak at 0.3, fade from 0.8 and reset
		/// at 1.1.
		/// </summary>
		private void ApplyHitEffectBlur(bool attackToPlayer, BattleMainCamera battleCamera, GameObject effectObject, Hiteffectparameter param, GameObject defenderObject)
		{
			Observable.Timer(TimeSpan.FromSeconds(param.pe_blur_delay)).Subscribe(delegate (long x)
			{
				// Assumes the defender carries a GuardianController; its index selects the blur
				// slot.
				int useBlurIndex = defenderObject.GetComponent<GuardianController>().index;
				battleCamera.SetRadialBlur(true, useBlurIndex);
				Action<float> onUpdateBlur = delegate (float amount)
				{
					battleCamera.SetRadialBlurAmount(amount, useBlurIndex);
				};
				GameObject parent = effectObject;
				GameObject targetNullObject = null;
				if (parent != null)
				{
					// The center follows a child named "null_blur" in the effect. When it is
					// missing, the blur center is simply not updated for enemy targets.
					BattleStageUtils.SearchChildGameObject(parent, "null_blur", ref targetNullObject);
					if (targetNullObject == null)
					{
						CodexUtil.WLog("TargetNULLisNull".Color(Color.red) + parent.name);
					}
				}
				Vector2 centerPos = Vector3.zero;
				// Updated every frame so the blur center tracks the moving null. A player target
				// uses the fixed viewport point (0.5, 0), the bottom center.
				IDisposable traceTargetPos = Observable.EveryUpdate().Subscribe(delegate
				{
					if (attackToPlayer)
					{
						centerPos.x = 0.5f;
						centerPos.y = 0f;
						battleCamera.SetRadialBlurCenter(centerPos, useBlurIndex);
					}
					else if (targetNullObject != null)
					{
						Vector3 position = targetNullObject.transform.position;
						// The viewport conversion returns a Vector3; its z is dropped when
						// assigned to the Vector2.
						centerPos = battleCamera.Camera.WorldToViewportPoint(position);
						battleCamera.SetRadialBlurCenter(centerPos, useBlurIndex);
					}
				}).AddTo(base.gameObject);
				Action restoreBlurSetting = delegate
				{
					// Each value comes from the pe_ fields when attackToPlayer is false and from
					// the ep_ fields when it is true.
					float blurSpan = ((!attackToPlayer) ? param.pe_blur_span : param.ep_blur_span);

					Observable.Timer(TimeSpan.FromSeconds(blurSpan)).Subscribe(delegate (long _x)
					{
						Action applyResetBlur = delegate
						{
							// Tracking stops first, so the center is not written again after the
							// blur is turned off.
							traceTargetPos.Dispose();
							battleCamera.SetRadialBlur(false, useBlurIndex);
							battleCamera.SetRadialBlurAmount(battleCamera.DefaultRadialBlurAmount, useBlurIndex);
						};
						float amount = ((!attackToPlayer) ? param.pe_blur_amount : param.ep_blur_amount);
						float blurEndSpan = ((!attackToPlayer) ? param.pe_blur_end_span : param.ep_blur_end_span);
						LeanTween.value(battleCamera.gameObject, amount, 0f, blurEndSpan).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateBlur)
							.setOnComplete(applyResetBlur);
					}).AddTo(base.gameObject);
				};
				float blurStartSpan = ((!attackToPlayer) ? param.pe_blur_start_span : param.ep_blur_start_span);
				float blurAmount = ((!attackToPlayer) ? param.pe_blur_amount : param.ep_blur_amount);

				// The rise tween starts the chain. Its completion starts the hold timer, which
				// starts the fall tween, whose completion resets the slot.
				LeanTween.value(battleCamera.gameObject, 0f, blurAmount, blurStartSpan).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateBlur)
					.setOnComplete(restoreBlurSetting);
			}).AddTo(base.gameObject);
		}

		/// <summary>
		/// Tweens the brightness/contrast/gamma/color correction from the camera's defaults to the
		/// parameter values, holds, then tweens back and switches it off. For example, delay 0.2,
		/// start 0.3, span 1 and end 0.5 reach full at 0.5, start fading at 1.5 and switch off at
		/// 2.0.
		/// </summary>
		private void ApplyColorCorrection(Hiteffectparameter param)
		{
			BattleMainCamera colorCompTargetCamera = null;
			// Target 1 selects the enemy-side UI layer effect camera. Target 0 and any other value
			// select the main battle camera.
			switch (param.pe_colcomp_target)
			{
			case 0:
			default:
				colorCompTargetCamera = BattlePlayer.Instance.Controller3D.BattleCamera;
				break;
			case 1:
				colorCompTargetCamera = BattlePlayer.Instance.Controller3D.BattleCamera.EnemySideUiLayerEffectCamera;
				break;
			}

			// One struct is shared by all the update callbacks. Each tween writes its own field
			// and then pushes the whole struct, so the four parallel tweens combine into one
			// setting.
			BattleMainCamera.ColorCompensationParam colorCompParam = default(BattleMainCamera.ColorCompensationParam);

			Action<Color> onUpdateColCompColor = delegate (Color color)
			{
				colorCompParam.redCoeff = color.r;
				colorCompParam.greenCoeff = color.g;
				colorCompParam.blueCoeff = color.b;
				colorCompTargetCamera.SetBrightnessContrastGamma(true, colorCompParam);
			};
			Action<float> onUpdateColCompContrast = delegate (float contrast)
			{
				colorCompParam.contrast = contrast;
				colorCompTargetCamera.SetBrightnessContrastGamma(true, colorCompParam);
			};
			Action<float> onUpdateColCompBrightness = delegate (float brightness)
			{
				colorCompParam.brightness = brightness;
				colorCompTargetCamera.SetBrightnessContrastGamma(true, colorCompParam);
			};
			Action<float> onUpdateColCompGamma = delegate (float gamma)
			{
				colorCompParam.gamma = gamma;
				colorCompTargetCamera.SetBrightnessContrastGamma(true, colorCompParam);
			};
			Action onCompleteColComp = delegate
			{
				// Disables the correction and hands over the defaults, so the camera ends where
				// the fade-in started.
				colorCompTargetCamera.SetBrightnessContrastGamma(false, colorCompTargetCamera.DefaultColorCompensation);
			};
			Action<long> attenuateColComp = delegate
			{
				// Despite the names, destValue holds the parameter color and sourceValue holds the
				// default color, so this color tween runs from the effect color back to the
				// default.
				UnityEngine.Color destValue = new UnityEngine.Color(param.pe_colcomp_r, param.pe_colcomp_g, param.pe_colcomp_b);
				BattleMainCamera.ColorCompensationParam destColorCompParam = colorCompTargetCamera.DefaultColorCompensation;
				UnityEngine.Color sourceValue = new UnityEngine.Color(destColorCompParam.redCoeff, destColorCompParam.greenCoeff, destColorCompParam.blueCoeff);
				LeanTween.value(colorCompTargetCamera.gameObject, param.pe_colcomp_gamma, colorCompTargetCamera.DefaultColorCompensation.gamma, param.pe_colcomp_end_span).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateColCompGamma);
				LeanTween.value(colorCompTargetCamera.gameObject, param.pe_colcomp_brightness, colorCompTargetCamera.DefaultColorCompensation.brightness, param.pe_colcomp_end_span).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateColCompBrightness);
				LeanTween.value(colorCompTargetCamera.gameObject, param.pe_colcomp_contrast, colorCompTargetCamera.DefaultColorCompensation.contrast, param.pe_colcomp_end_span).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateColCompContrast);
				// Only the color tween has a completion callback. The other three use the same end
				// span, so they finish together.
				LeanTween.value(colorCompTargetCamera.gameObject, destValue, sourceValue, param.pe_colcomp_end_span).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateColCompColor).setOnComplete(onCompleteColComp);
			};
			Action<long> startApplyColorCorrection = delegate
			{
				colorCompParam.blueCoeff = param.pe_colcomp_b;
				colorCompParam.redCoeff = param.pe_colcomp_r;
				colorCompParam.greenCoeff = param.pe_colcomp_g;
				colorCompParam.brightness = param.pe_colcomp_brightness;
				colorCompParam.contrast = param.pe_colcomp_contrast;
				colorCompParam.gamma = param.pe_colcomp_gamma;
				// The correction is switched on with the defaults before the tweens begin writing
				// the target values.
				colorCompTargetCamera.SetBrightnessContrastGamma(true, colorCompTargetCamera.DefaultColorCompensation);
				BattleMainCamera.ColorCompensationParam defaultColorCompensation = colorCompTargetCamera.DefaultColorCompensation;
				UnityEngine.Color sourceValue = new UnityEngine.Color(defaultColorCompensation.redCoeff, defaultColorCompensation.greenCoeff, defaultColorCompensation.blueCoeff);
				UnityEngine.Color destValue = new UnityEngine.Color(param.pe_colcomp_r, param.pe_colcomp_g, param.pe_colcomp_b);
				LeanTween.value(colorCompTargetCamera.gameObject, colorCompTargetCamera.DefaultColorCompensation.gamma, param.pe_colcomp_gamma, param.pe_colcomp_start_span).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateColCompGamma);
				LeanTween.value(colorCompTargetCamera.gameObject, colorCompTargetCamera.DefaultColorCompensation.brightness, param.pe_colcomp_brightness, param.pe_colcomp_start_span).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateColCompBrightness);
				LeanTween.value(colorCompTargetCamera.gameObject, colorCompTargetCamera.DefaultColorCompensation.contrast, param.pe_colcomp_contrast, param.pe_colcomp_start_span).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateColCompContrast);
				// The hold timer starts only when the color tween completes, so the hold is
				// measured from the end of the fade-in.
				LeanTween.value(colorCompTargetCamera.gameObject, sourceValue, destValue, param.pe_colcomp_start_span).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateColCompColor).setOnComplete(delegate()
				{
					Observable.Timer(TimeSpan.FromSeconds(param.pe_colcomp_span)).Subscribe(attenuateColComp).AddTo(base.gameObject);
				});
			};
			Observable.Timer(TimeSpan.FromSeconds(param.pe_colcomp_delay)).Subscribe(startApplyColorCorrection).AddTo(base.gameObject);
		}

		/// <summary>
		/// Scales the map lights' colors, ambient intensity, skybox tint and fog by one factor. The
		/// factor tweens from 1 to pe_bg_light_amount, holds for pe_bg_light_span, then tweens back
		/// to 1. For example, amount 0.5 turns a light color of (0.8, 0.6, 0.4) into (0.4, 0.3,
		/// 0.2) with alpha kept.
		/// </summary>
		private void ApplyHitEffectBgLightCorrection(Hiteffectparameter param)
		{
			BattleMainCamera camera = BattlePlayer.Instance.Controller3D.BattleCamera;
			UnityEngine.Material material = camera.GetComponent<Skybox>().material;
			Action<float> onUpdateColor = delegate (float amount)
			{
				for (int i = 0; i < directionalLightsForMap.Length; i = i + 1)
				{
					UnityEngine.Color originColor = originLightColorsForMap[i];
					// Each frame is computed from the Start snapshot rather than the current
					// color, so repeated updates do not compound.
					directionalLightsForMap[i].GetComponent<UnityEngine.Light>().color = new UnityEngine.Color(originColor.r * amount, originColor.g * amount, originColor.b * amount, originColor.a);
				}
				RenderSettings.ambientIntensity = originalAmbientIntensity * amount;
				if (material != null)
				{
					UnityEngine.Color tintColor = new UnityEngine.Color(originalSkyBoxColor.r * amount, originalSkyBoxColor.g * amount, originalSkyBoxColor.b * amount, originalSkyBoxColor.a);
					material.SetColor("_Tint", tintColor);
				}
				// Color times float also scales alpha, so the fog alpha changes along with RGB.
				RenderSettings.fogColor = (originFogColor * amount);
			};
			Action RestoreDirectionalLight = delegate
			{
				// When the factor reaches 1, the light colors are already back at their snapshots.
				// This call then returns intensities, ambient, skybox and fog to the snapshot,
				// with a zero span.
				RestoreAllEnvColor(camera, 0f);
			};
			Action startColorChange = delegate
			{
				Observable.Timer(TimeSpan.FromSeconds(param.pe_bg_light_span)).Subscribe(delegate (long _)
				{
					LeanTween.value(base.gameObject, param.pe_bg_light_amount, 1f, param.pe_bg_light_end_span).setOnUpdate(onUpdateColor).setOnComplete(RestoreDirectionalLight);
				}).AddTo(base.gameObject);
			};

			// The delay is applied to the first tween only; the hold and the return are chained
			// from its completion.
			LeanTween.value(base.gameObject, 1f, param.pe_bg_light_amount, param.pe_bg_light_start_span).setDelay(param.pe_bg_light_delay)
				.setOnUpdate(onUpdateColor).setOnComplete(startColorChange);
		}

		/// <summary>
		/// Looks up the hit's parameter row and starts whichever special effects it enables. Blur
		/// can run in either direction. Color correction and background light change run only when
		/// attackToPlayer is false. A missing parameter, defender or effect object is logged and
		/// nothing starts.
		/// </summary>
		private void ApplyHitEffectSpecialFx(bool attackToPlayer, Hiteffect hitEffect, GameObject defenderObject, GameObject effectObject)
		{
			int hitEffectParamId = hitEffect.hiteffect_param_id;
			Hiteffectparameter effectParam = GetHitEffectParameter(hitEffectParamId.ToString());
			if (effectParam == null || defenderObject == null || effectObject == null)
			{
				CodexUtil.WLog("ApplyHitEffectSpecialFxError".Color(Color.red));
				return;
			}
			BattleMainCamera battleCamera = BattlePlayer.Instance.Controller3D.BattleCamera;
			if (!attackToPlayer)
			{
				// For a non-player target, values 11 to 14 send the blur to the enemy-side UI
				// layer effect camera instead of the main battle camera.
				switch (hitEffect.ae_pe_def_effect)
				{
				case 11:
				case 12:
				case 13:
				case 14:
					battleCamera = battleCamera.EnemySideUiLayerEffectCamera;
					break;
				}
			}
			// The on/off flag is picked from the pe_ or ep_ fields by direction, the same way the
			// blur values are picked.
			int hitBlurOnOff = ((!attackToPlayer) ? effectParam.pe_blur_onoff : effectParam.ep_blur_onoff);
			if (hitBlurOnOff != 0)
			{
				ApplyHitEffectBlur(attackToPlayer, battleCamera, effectObject, effectParam, defenderObject);
			}

			if (!attackToPlayer)
			{
				if (effectParam.pe_colcomp_onoff != 0)
				{
					ApplyColorCorrection(effectParam);
				}
				if (effectParam.pe_bg_light_onoff != 0)
				{
					ApplyHitEffectBgLightCorrection(effectParam);
				}
			}
		}

		/// <summary>
		/// Tweens ambient intensity, the skybox tint and each light's intensity from their current
		/// values back to the Start snapshots over colorRestoreSpan. Fog is reset at once, and
		/// light colors are left unchanged.
		/// </summary>
		public void RestoreAllEnvColor(BattleMainCamera cam, float colorRestoreSpan)
		{
			Action<float> onUpdateAmbientIntensity = delegate(float intensity)
			{
				RenderSettings.ambientIntensity = intensity;
			};
			LeanTween.value(base.gameObject, RenderSettings.ambientIntensity, originalAmbientIntensity, colorRestoreSpan).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateAmbientIntensity);
			UnityEngine.Material mat = cam.GetComponent<Skybox>().material;
			if (mat != null)
			{
				// The starting tint is read from the material now, so the restore begins from
				// whatever tint an earlier effect left.
				UnityEngine.Color col = mat.GetColor("_Tint");
				Action<UnityEngine.Color> onUpdateSkyBox = delegate (UnityEngine.Color value)
				{
					col = value;
					cam.GetComponent<Skybox>().material.SetColor("_Tint", col);
				};
				LeanTween.value(base.gameObject, col, originalSkyBoxColor, colorRestoreSpan).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateSkyBox);
			}
			int j = 0;
			while (j < directionalLightsForMap.Length)
			{
				float dest = originLightIntensityForMap[j];
				// A per-iteration copy of the index, so each light's callback writes to its own
				// light rather than to the final value of j.
				int index = j;
				Action<float> onUpdateDirectionalIntensity = delegate (float intensity)
				{
					directionalLightsForMap[index].GetComponent<UnityEngine.Light>().intensity = intensity;
				};
				float source = directionalLightsForMap[j].GetComponent<UnityEngine.Light>().intensity;
				LeanTween.value(base.gameObject, source, dest, colorRestoreSpan).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateDirectionalIntensity);
				j = j + 1;
			}
			RenderSettings.fogColor = originFogColor;
		}

		/// <summary>
		/// Dims ambient and the skybox tint to 40% of their originals and each light's intensity to
		/// 30% of its snapshot, over one second. It always starts from the snapshots, not from the
		/// current values; RestoreAllEnvColor undoes it.
		/// </summary>
		public void ApplyAbilityLightFx(BattleMainCamera cam)
		{
			Action<float> onUpdateAmbientIntensity = delegate(float intensity)
			{
				RenderSettings.ambientIntensity = intensity;
			};
			LeanTween.value(base.gameObject, originalAmbientIntensity, originalAmbientIntensity * 0.4f, LightColorRestoreSpanAfterAbilityUse).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateAmbientIntensity);
			UnityEngine.Material mat = cam.GetComponent<Skybox>().material;
			if (mat != null)
			{
				UnityEngine.Color col = mat.GetColor("_Tint");
				Action<UnityEngine.Color> onUpdateSkyBox = delegate (UnityEngine.Color value)
				{
					col = value;
					cam.GetComponent<Skybox>().material.SetColor("_Tint", col);
				};
				LeanTween.value(base.gameObject, originalSkyBoxColor, originalSkyBoxColor * 0.4f, LightColorRestoreSpanAfterAbilityUse).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateSkyBox);
			}
			int j = 0;
			while (j < directionalLightsForMap.Length)
			{
				float dest = originLightIntensityForMap[j];
				int index = j;
				Action<float> onUpdateDirectionalIntensity = delegate (float intensity)
				{
					directionalLightsForMap[index].GetComponent<UnityEngine.Light>().intensity = intensity;
				};
				// For example, a snapshot intensity of 1.2 tweens down to 0.36.
				LeanTween.value(base.gameObject, dest, dest * 0.3f, LightColorRestoreSpanAfterAbilityUse).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateDirectionalIntensity);
				j = j + 1;
			}
		}

		/// <summary>
		/// Like RestoreAllEnvColor, but only the skybox tint and light intensities return; ambient
		/// intensity and fog are left as they are.
		/// </summary>
		public void RestoreEnemySpecialAttackLightFx(BattleMainCamera cam, float span)
		{
			UnityEngine.Material mat = cam.GetComponent<Skybox>().material;
			if (mat != null)
			{
				UnityEngine.Color col = mat.GetColor("_Tint");
				Action<UnityEngine.Color> onUpdateSkyBox = delegate (UnityEngine.Color value)
				{
					col = value;
					cam.GetComponent<Skybox>().material.SetColor("_Tint", col);
				};
				LeanTween.value(base.gameObject, col, originalSkyBoxColor, span).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateSkyBox);
			}
			int j = 0;
			while (j < directionalLightsForMap.Length)
			{
				float dest = originLightIntensityForMap[j];
				int index = j;
				Action<float> onUpdateDirectionalIntensity = delegate (float intensity)
				{
					directionalLightsForMap[index].GetComponent<UnityEngine.Light>().intensity = intensity;
				};
				float source = directionalLightsForMap[j].GetComponent<UnityEngine.Light>().intensity;
				LeanTween.value(base.gameObject, source, dest, span).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateDirectionalIntensity);
				j = j + 1;
			}
		}

		/// <summary>
		/// Darkens the skybox tint to 10% of the original and tweens every light's intensity from
		/// its snapshot to 0 over span. RestoreEnemySpecialAttackLightFx reverses it from the
		/// current values.
		/// </summary>
		public void ApplyEnemySpecialAttackLightFx(BattleMainCamera cam, float span)
		{
			UnityEngine.Material mat = cam.GetComponent<Skybox>().material;
			if (mat != null)
			{
				UnityEngine.Color col = mat.GetColor("_Tint");
				Action<UnityEngine.Color> onUpdateSkyBox = delegate (UnityEngine.Color value)
				{
					col = value;
					cam.GetComponent<Skybox>().material.SetColor("_Tint", col);
				};
				LeanTween.value(base.gameObject, originalSkyBoxColor, originalSkyBoxColor * 0.1f, span).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateSkyBox);
			}
			int i = 0;
			while (i < directionalLightsForMap.Length)
			{
				float source = originLightIntensityForMap[i];
				int index = i;
				Action<float> onUpdateDirectionalIntensity = delegate (float intensity)
				{
					directionalLightsForMap[index].GetComponent<UnityEngine.Light>().intensity = intensity;
				};
				LeanTween.value(base.gameObject, source, 0f, span).setEase(LeanTweenType.easeInQuad).setOnUpdate(onUpdateDirectionalIntensity);
				i = i + 1;
			}
		}

		/// <summary>
		/// Plays a keyframed lighting sequence for an attack. bgColorId 0 means none, and an
		/// unknown id falls back to row "1". Segment k tweens frame k to frame k+1 over
		/// timings[k+1] minus timings[k], delayed by the sum of the earlier segments. For example,
		/// timings [0, 0.5, 1.2] with three frames give segments at 0 (0.5 long) and 0.5 (0.7
		/// long), then a zero-length final segment at 1.2.
		/// </summary>
		[Obsolete]
		public void RegisterOnBgColorAction(GameObject attackerObject, int bgColorId, int actionId, int battleFieldIndex)
		{
			if (bgColorId == 0)
			{
				return;
			}
			Model3dbgcolorcurrection bgcolorParam = null;

			if (DATAPOOL.ROOT.BgColorCurrection.ContainsKey(bgColorId.ToString()))
			{
				bgcolorParam = (DATAPOOL.ROOT.BgColorCurrection[bgColorId.ToString()]);
			}
			else
			{
				CodexUtil.WLog(("InvalidBGColorId ".Color(Color.red) + bgColorId));
				bgcolorParam = (DATAPOOL.ROOT.BgColorCurrection["1"]);
			}
			if (bgcolorParam == null)
			{
				return;
			}
			GuardianController guardian = attackerObject.GetComponent<GuardianController>();
			// The per-action timings come from the attacking guardian, so the attacker must carry
			// a GuardianController.
			float[] bgColorTransitionTimings = guardian.GetBgColorTransitionTimings(actionId);

			Action<Vector3> innerLightSkyColorUpdate = delegate(Vector3 c)
			{
				// The ar/ag/ab frame channels drive the ambient sky color, keeping its current
				// alpha.
				UnityEngine.Color ambientColor = new UnityEngine.Color(c.x, c.y, c.z, RenderSettings.ambientSkyColor.a);
				RenderSettings.ambientSkyColor = ambientColor;
			};
			Action<Vector2> ambientValueUpdate = delegate(Vector2 i)
			{
				RenderSettings.ambientIntensity = i.x;
				RenderSettings.reflectionIntensity = i.y;
			};
			Action<Vector3> dLightColorUpdate = delegate (Vector3 c)
			{
				for (int k = 0; k < directionalLightsForMap.Length; k = k + 1)
				{
					UnityEngine.Color tmp = directionalLightsForMap[k].GetComponent<UnityEngine.Light>().color;
					directionalLightsForMap[k].GetComponent<UnityEngine.Light>().color = new UnityEngine.Color(c.x, c.y, c.z, tmp.a);
				}
			};
			// Runs only from the final segment's completion. It reloads the stage render settings
			// for the battlefield and puts the light colors back to their snapshots.
			Action restoreAmbientRendering = delegate
			{
				StageRenderSetting.InitRenderSettings(battleFieldIndex.ToString());
				for (int k = 0; k < directionalLightsForMap.Length; k = k + 1)
				{
					directionalLightsForMap[k].GetComponent<UnityEngine.Light>().color = originLightColorsForMap[k];
				}
			};
			if (bgcolorParam.frames.Length != bgColorTransitionTimings.Length)
			{
				CodexUtil.WLog("BgColorDataError:" + attackerObject.name + " actionId:" + actionId);
			}
			// When the counts differ, only the shorter count is used. With zero frames nothing is
			// scheduled and no restore runs.
			int l = System.Math.Min(bgcolorParam.frames.Length, bgColorTransitionTimings.Length);
			float duredTimings = 0f;
			for (int k = 0; k < l; k = k + 1)
			{
				bool isFinal = ((k == l - 1) ? true : false);
				Model3dbgcolorcurrection_frames fromFrame = bgcolorParam.frames[k];
				Model3dbgcolorcurrection_frames toFrame = ((isFinal) ? bgcolorParam.frames[k] : bgcolorParam.frames[k + 1]);
				UnityEngine.Vector3 fromColor1 = new UnityEngine.Vector3(fromFrame.ar, fromFrame.ag, fromFrame.ab);
				UnityEngine.Vector3 toColor1 = new UnityEngine.Vector3(toFrame.ar, toFrame.ag, toFrame.ab);
				UnityEngine.Vector2 fromValue = new UnityEngine.Vector2(fromFrame.ai, fromFrame.ri);
				UnityEngine.Vector2 toValue = new UnityEngine.Vector2(toFrame.ai, toFrame.ri);
				UnityEngine.Vector3 fromColor2 = new UnityEngine.Vector3(fromFrame.r, fromFrame.g, fromFrame.b);
				UnityEngine.Vector3 toColor2 = new UnityEngine.Vector3(toFrame.r, toFrame.g, toFrame.b);
				// The final segment tweens a frame to itself in zero time; it exists to carry the
				// restore callback at the total delay.
				float change_time = ((!isFinal) ? (bgColorTransitionTimings[(k + 1)] - bgColorTransitionTimings[k]) : 0f);
				Action act = ((!isFinal) ? null : restoreAmbientRendering);
				LeanTween.value(base.gameObject, fromColor1, toColor1, change_time).setDelay(duredTimings).setOnUpdate(innerLightSkyColorUpdate, (object)null).setOnComplete(act);
				LeanTween.value(base.gameObject, fromColor2, toColor2, change_time).setDelay(duredTimings).setOnUpdate(dLightColorUpdate, (object)null);
				LeanTween.value(base.gameObject, fromValue, toValue, change_time).setDelay(duredTimings).setOnUpdate(ambientValueUpdate, (object)null);
				duredTimings = duredTimings + change_time;
			}
		}

		/// <summary>
		/// Spawns the next invokeNum attack effects from invokeFx.effect. invokedFxNum is a cursor
		/// shared across calls, so successive calls consume later entries. The callback gets null
		/// for a missing invokeFx, an ID of 0 or an unknown effect id. Otherwise it gets the list
		/// once enough bundle loads have arrived.
		/// </summary>
		public void GenerateAttackEffectGameObject(GameObject attackerObject, InvokeEffect invokeFx, int invokeNum, ref int invokedFxNum, bool isOnPlayerGuardianLayerFx, Action<List<BattleEffect>> onGeneratedBattleEffect = null)
		{
			List<BattleEffect> battleEfectList = new List<BattleEffect>();
			int requestedNum = 0;

			if (invokeFx == null)
			{
				if (onGeneratedBattleEffect != null)
				{
					onGeneratedBattleEffect(null);
				}
				return;
			}
			if (invokeFx.ID == 0)
			{
				if (onGeneratedBattleEffect != null)
				{
					onGeneratedBattleEffect(null);
				}
				return;
			}
			// A zero count is treated as one effect, with a warning.
			if (invokeNum == 0)
			{
				CodexUtil.WLog("invokeNum is 0 " + attackerObject.name);
				invokeNum = 1;
			}
			for (int i = 0; i < invokeNum; i = i + 1)
			{
				// Stops early when the cursor reaches the end of the list. The check after the
				// loop then lowers the expected count.
				if (invokedFxNum >= invokeFx.effect.Count)
				{
					CodexUtil.WLog("InvokeFxOver ");
					break;
				}
				List<InvokeEffect.Effect> effect = invokeFx.effect;
				int num = invokedFxNum;
				invokedFxNum = num + 1;
				InvokeEffect.Effect invokeEffect = effect[num];
				Effect effectData = null;
				// The effect id is turned into its decimal string key. An unknown id aborts the
				// whole call, but loads already requested still complete.
				if (!DATAPOOL.ROOT.Effect.TryGetValue(string.Empty + invokeEffect.effect_id, out effectData))
				{
					CodexUtil.WLog("EffectNotFound " + invokeEffect.effect_id);
					if (onGeneratedBattleEffect != null)
					{
						onGeneratedBattleEffect(null);
					}
					return;
				}
				SingletonBase<SePlayer>.Instance.Play(effectData.se_id);

				// Declared inside the loop, so each iteration's load callback captures its own
				// variable.
				GameObject gameObject = null;

				string bundleName = EffectPrefabPath + effectData.prefab_name + ".prefab";
				bool flag = AssetBundleDownloader.GetDownLoader().ExistsAssetBundle(bundleName);
				// A missing bundle is replaced by a dummy effect from Resources. It is placed and
				// played, but it is not counted or added to the list.
				if (!flag)
				{
					if (gameObject == null)
					{
						gameObject = (UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Screen/Battle3D/DummyAttackEffect")));
					}
					DummyAttackEffect e = gameObject.GetComponent<DummyAttackEffect>();
					e.Invoke(attackerObject.transform.position, isOnPlayerGuardianLayerFx);

					CodexUtil.WLog("PrefabNotFound " + effectData.prefab_name);
					SetEffectViewSetting(gameObject, attackerObject, invokeEffect.effect_graphic, invokeEffect.effect_null, 0f, isOnPlayerGuardianLayerFx);
				}
				else
				{
					requestedNum = requestedNum + 1;
					BattleResourceCache.Instance().GetCachedPrefabObjectInstance(bundleName, delegate (GameObject go)
					{
						// The loaded object must not be null, because the generator search and
						// placement below use it.
						gameObject = go;

						AssetBundleDownloader.RefreshShaders(gameObject);
						if (gameObject != null)
						{
							battleEfectList.Add(gameObject.AddComponent<BattleEffect>());
						}
						else
						{
							battleEfectList.Add(null);
						}
						PrefabGenerator[] prefabGenerators = gameObject.GetComponentsInChildren<PrefabGenerator>();
						if (!prefabGenerators.NullOrEmpty())
						{
							prefabGenerators.ForEach(delegate (PrefabGenerator x)
							{
								x.EffectStart();
							});
						}
						// The callback fires when the list reaches invokeNum. Because invokeNum is
						// captured, lowering it after the loop also affects loads that are still
						// pending.
						if (onGeneratedBattleEffect != null && battleEfectList.Count >= invokeNum)
						{
							onGeneratedBattleEffect(battleEfectList);
						}

						SetEffectViewSetting(gameObject, attackerObject, invokeEffect.effect_graphic, invokeEffect.effect_null, 0f, isOnPlayerGuardianLayerFx);
					});
				}
			}
			// For example, invokeNum 3 with one missing bundle gives requestedNum 2, so the
			// callback fires when the second loaded effect arrives. With no bundles at all,
			// invokeNum becomes 0 and the callback receives an empty list right away.
			if (requestedNum < invokeNum)
			{
				invokeNum = requestedNum;
				if (onGeneratedBattleEffect != null && battleEfectList.Count >= invokeNum)
				{
					onGeneratedBattleEffect(battleEfectList);
				}
			}
		}

		/// <summary>
		/// Collects the five camera-work slots in order, skipping id 0 and pairing each id with its
		/// slot's delay. For example, ids [10, 0, 12, 0, 0] with delays [0, 0.3, 0.5, 0, 0] give
		/// (10, 0) and (12, 0.5).
		/// </summary>
		public static List<CameraWorkInfo> GetHitCameraWorkList(Hiteffect hit)
		{
			List<CameraWorkInfo> list = new List<CameraWorkInfo>();
			int[] camId = new int[5]
			{
				hit.ae_pe_def_camera_work_id1,
				hit.ae_pe_def_camera_work_id2,
				hit.ae_pe_def_camera_work_id3,
				hit.ae_pe_def_camera_work_id4,
				hit.ae_pe_def_camera_work_id5
			};
			float[] delayTime = new float[5]
			{
				hit.ae_pe_def_camera_work_delay1,
				hit.ae_pe_def_camera_work_delay2,
				hit.ae_pe_def_camera_work_delay3,
				hit.ae_pe_def_camera_work_delay4,
				hit.ae_pe_def_camera_work_delay5
			};
			for (int i = 0; i < camId.Length; i = i + 1)
			{
				if (camId[i] != 0)
				{
					list.Add(new CameraWorkInfo
					{
						CamWorkId = camId[i],
						DelayTime = delayTime[i]
					});
				}
			}
			return list;
		}

		/// <summary>
		/// For a player action, moves the camera to its default height, keeping x and z, over
		/// ApplyCameraWorkTransitionTime. It then waits that long plus one frame. A non-player
		/// action ends at once.
		/// </summary>
		public IEnumerator PrepareApplyCameraWork(UnityEngine.Camera cam, bool isPlayerAction)
		{
			if (isPlayerAction)
			{
				BattleMainCamera battleCamera = cam.gameObject.GetComponent<BattleMainCamera>();
				UnityEngine.Vector3 defaultCamPos = battleCamera.GetDefaultCameraPos();
				UnityEngine.Vector3 camPos = new Vector3(cam.transform.position.x, defaultCamPos.y, cam.transform.position.z);
				if (battleCamera != null)
				{
					LeanTween.move(cam.gameObject, camPos, ApplyCameraWorkTransitionTime).setEase(LeanTweenType.easeOutQuad);
				}
				yield return new WaitForSeconds(ApplyCameraWorkTransitionTime);
			}
			else
			{
				yield break;
			}
			yield return null;
		}

		/// <summary>
		/// Plays one camera-work animation by temporarily parenting the camera's hierarchy under
		/// the loaded camera-work object. It waits for the delay, loads the work, waits the clip
		/// length, then unhooks the hierarchy and destroys the work and its wrapper.
		/// </summary>
		public IEnumerator ApplyCameraWork(CameraWorkInfo cameraWorkInfo, UnityEngine.Camera cam)
		{
			yield return new WaitForSeconds(cameraWorkInfo.DelayTime);
			yield return LoadCameraWork(cameraWorkInfo).StartAsCoroutine();
			GameObject cameraWorkObject = cameraWorkInfo.CameraWorkObject;
			// A new wrapper at the world origin. SetParent keeps the world position, so the
			// prefab's own position becomes its local offset. Moving the wrapper to the camera
			// then makes that offset relative to the camera's position.
			GameObject cameraWorkParent = new GameObject(cameraWorkObject.name + "_parent");
			cameraWorkObject.transform.SetParent(cameraWorkParent.transform, true);
			cameraWorkParent.transform.position = cam.transform.position;

			// Either the camera itself, when it has no parent, or the root of its hierarchy is
			// attached, so the animation moves the whole rig.
			Transform topLevelParent = cam.transform.parent;
			if (topLevelParent == null)
			{
				cam.transform.parent = cameraWorkObject.transform;
			}
			else
			{
				while (true)
				{
					if (topLevelParent.parent == null)
					{
						break;
					}
					topLevelParent = topLevelParent.parent;
				}
				topLevelParent.parent = cameraWorkObject.transform;
			}
			Animator camWorkAnimator = cameraWorkObject.GetComponent<Animator>();
			if (camWorkAnimator == null)
			{
				CodexUtil.ELog("AnimatorIsNull " + cameraWorkObject.name);
				yield break;
			}
			// The wait uses the first clip in the controller. Otherwise it uses the first clip
			// playing on layer 0, and with neither there is no wait at all.
			if (camWorkAnimator.runtimeAnimatorController != null && 0 < camWorkAnimator.runtimeAnimatorController.animationClips.Length)
			{
				float camWorkSpan = camWorkAnimator.runtimeAnimatorController.animationClips[0].length;
				yield return new WaitForSeconds(camWorkSpan);
			}
			else
			{
				AnimatorClipInfo[] clipInfoArray = camWorkAnimator.GetCurrentAnimatorClipInfo(0);
				if (0 < clipInfoArray.Length)
				{
					float camWorkSpan = clipInfoArray[0].clip.length;
					yield return new WaitForSeconds(camWorkSpan);
				}
			}
			if (cameraWorkObject == null)
			{
				yield break;
			}
			// Detaching the root here means the upward walk below ends at that root and never
			// meets the wrapper, so a parented camera stays in its own hierarchy.
			if (topLevelParent != null)
			{
				topLevelParent.parent = null;
			}
			Transform t = cam.transform;
			Transform camWorkParentTrans = cameraWorkParent.transform;
			// Reached with the wrapper in the chain only when the camera had no parent. In that
			// case the camera moves to the wrapper's parent, which is null here, before both
			// objects are destroyed.
			while (true)
			{
				if (t.parent == null)
				{
					break;
				}
				t = t.parent;
				if (t == camWorkParentTrans)
				{
					if (camWorkParentTrans.parent == null)
					{
						cam.transform.parent = null;
						break;
					}
					cam.transform.parent = camWorkParentTrans.parent;
				}
			}

			UnityEngine.Object.Destroy(cameraWorkObject);
			UnityEngine.Object.Destroy(cameraWorkParent);
			cameraWorkObject = null;
		}

		/// <summary>
		/// Variant for player special attacks. There is no wrapper: the work object sits at the
		/// world origin, and every frame the camera is pinned to zero local position facing 180
		/// degrees about y within its parent. The pin subscription is tied to the work object and
		/// disposed before it is destroyed.
		/// </summary>
		public IEnumerator ApplyCameraWorkPlayerSpecialAttack(CameraWorkInfo cameraWorkInfo, UnityEngine.Camera cam)
		{
			yield return new WaitForSeconds(cameraWorkInfo.DelayTime);
			yield return LoadCameraWork(cameraWorkInfo).StartAsCoroutine();
			GameObject cameraWorkObject = cameraWorkInfo.CameraWorkObject;
			IDisposable keepSpecialAttackCameraTransform = (from _ in Observable.EveryUpdate()
															select _).Subscribe(delegate
			{
				cam.transform.localPosition = Vector3.zero;
				cam.transform.localRotation = Quaternion.Euler(0f, -180f, 0f);
			}).AddTo(cameraWorkObject);
			cameraWorkObject.transform.position = Vector3.zero;
			Transform topLevelParent = cam.transform.parent;
			if (topLevelParent == null)
			{
				cam.transform.parent = cameraWorkObject.transform;
			}
			else
			{
				while (true)
				{
					if (topLevelParent.parent == null)
					{
						break;
					}
					topLevelParent = topLevelParent.parent;
				}
				topLevelParent.parent = cameraWorkObject.transform;
			}
			Animator camWorkAnimator = cameraWorkObject.GetComponent<Animator>();
			if (camWorkAnimator == null)
			{
				CodexUtil.ELog("AnimatorIsNull " + cameraWorkObject.name);
				yield break;
			}
			if (camWorkAnimator.runtimeAnimatorController != null && 0 < camWorkAnimator.runtimeAnimatorController.animationClips.Length)
			{
				float camWorkSpan = camWorkAnimator.runtimeAnimatorController.animationClips[0].length;
				yield return new WaitForSeconds(camWorkSpan);
			}
			else
			{
				AnimatorClipInfo[] clipInfoArray = camWorkAnimator.GetCurrentAnimatorClipInfo(0);
				if (0 < clipInfoArray.Length)
				{
					float camWorkSpan = clipInfoArray[0].clip.length;
					yield return new WaitForSeconds(camWorkSpan);
				}
			}
			if (cameraWorkObject == null)
			{
				yield break;
			}
			if (topLevelParent != null)
			{
				topLevelParent.parent = null;
			}
			Transform t = cam.transform;
			// The camera work object itself plays the wrapper's role in the upward walk, because
			// this variant creates no separate parent.
			Transform camWorkParentTrans = cameraWorkObject.transform;
			while (true)
			{
				if (t.parent == null)
				{
					break;
				}
				t = t.parent;
				if (t == camWorkParentTrans)
				{
					if (camWorkParentTrans.parent == null)
					{
						cam.transform.parent = null;
						break;
					}
					cam.transform.parent = camWorkParentTrans.parent;
				}
			}

			if (keepSpecialAttackCameraTransform != null)
			{
				keepSpecialAttackCameraTransform.Dispose();
			}
			UnityEngine.Object.Destroy(cameraWorkObject);
			cameraWorkObject = null;
		}

		/// <summary>
		/// Resolves a camera-work id to a prefab instance and stores it in
		/// cameraWorkInfo.CameraWorkObject. The returned Subject signals the outcome. A stopped
		/// UniRx Subject passes its error or completion on to later subscribers, so an early error
		/// or a synchronous load is still seen by the caller.
		/// </summary>
		private IObservable<Unit> LoadCameraWork(CameraWorkInfo cameraWorkInfo)
		{
			Subject<Unit> loadWait = new Subject<Unit>();

			bool contains = DATAPOOL.ROOT.CameraWork.ContainsKey(cameraWorkInfo.CamWorkId.ToString());
			if (!contains)
			{
				string mes2 = "CameraWorkId NotFound " + cameraWorkInfo.CamWorkId;
				CodexUtil.ELog(mes2);
				loadWait.OnError(new Exception(mes2));
				return loadWait;
			}
			Camerawork findCW = (DATAPOOL.ROOT.CameraWork[cameraWorkInfo.CamWorkId.ToString()]);

			BattleResourceCache.Instance().GetCachedPrefabObjectInstance("ArtModels/CameraWork/Prefab/" + findCW.prefab_name + ".prefab", delegate (GameObject obj)
			{
				if (obj == null)
				{
					string mes3 = "CameraWorkNotFound " + findCW.prefab_name;
					CodexUtil.ELog(mes3);
					loadWait.OnError(new Exception(mes3));
				}
				else
				{
					// Callers read the object from the info rather than from the emitted value, so
					// a value emitted before subscription is not needed.
					cameraWorkInfo.CameraWorkObject = (obj);
					loadWait.OnNext(Unit.Default);
					loadWait.OnCompleted();
				}
			});

			return loadWait;
		}


		/// <summary>
		/// Places an effect relative to a target according to effectGraphic. It first sets the
		/// player guardian layer or turns the effect toward the battle camera. Most cases add to
		/// the effect's current position, so the prefab's position acts as an offset. Cases 5, 6, 9
		/// and 10 instead set the position outright from screen-space UI positions.
		/// </summary>
		private void SetEffectViewSetting(GameObject effectObject, GameObject targetObject, int effectGraphic, string effectNull,
			float effectScaleValue, bool isOnPlayerGuardianLayerFx)
		{
			if (isOnPlayerGuardianLayerFx)
			{
				BattleStageUtils.SetGameObjectLayer(effectObject, Battle3DController.PlayerGuardianLayerName);
			}
			else
			{
				BattleStageUtils.LookAtCamera(effectObject, BattlePlayer.Instance.Controller3D.BattleCamera.Camera, 0f);
			}

			PlayerController[] playerControllers = BattlePlayer.Instance.Controller2D.PlayerLayerController.PlayerControllers;
			if (targetObject == null)
			{
				CodexUtil.ELog("[SetEffectViewSetting] targetObject is Null");
			}
			// Can be null when the target has no GuardianController; only cases 5 and 9 read
			// guardian.index.
			GuardianController guardian = targetObject.GetComponent<GuardianController>();
			switch (effectGraphic)
			{
			case 1:
				{
					GameObject enull = null;
					BattleStageUtils.SearchChildGameObject(targetObject, effectNull, ref enull);
					if (effectObject != null)
					{
						if (enull != null)
						{
							effectObject.transform.position += enull.transform.position;
						}
					}
					break;
				}
			// Same as case 1, but also parents the effect to the null so it follows the target.
			// Setting parent keeps the world position.
			case 2:
				{
					GameObject enull = null;
					BattleStageUtils.SearchChildGameObject(targetObject, effectNull, ref enull);
					if (effectObject != null)
					{
						if (enull != null)
						{
							effectObject.transform.position += enull.transform.position;
							effectObject.transform.parent = enull.transform;
						}
					}
					break;
				}
			case 3:
				{
					GameObject enull = null;
					BattleStageUtils.SearchChildGameObject(targetObject, effectNull, ref enull);
					if (effectObject != null)
					{
						if (enull != null)
						{
							effectObject.transform.position += enull.transform.position;
						}
					}
					Collider collider = targetObject.GetComponent<Collider>();
					if (collider == null)
					{
						CodexUtil.WLog("ColliderNotFound");
					}
					else
					{
						// Adds half of the collider's bounds depth in z. For example, a depth of 2
						// moves the effect 1 unit forward in z.
						Vector3 offset = new Vector3(0f, 0f, collider.bounds.size.z / 2f);
						effectObject.transform.position += offset;
					}
					break;
				}
			case 4:
				{
					// Offsets by the battle camera's position, moved 5 units back in z.
					Vector3 offset = BattlePlayer.Instance.Controller3D.BattleCamera.transform.position;
					offset.z -= 5f;
					effectObject.transform.position += offset;
					break;
				}
			case 5:
				{
					RectTransform myRectTransform = playerControllers[guardian.index].GetComponent<RectTransform>();
					effectObject.transform.position = GetPlayerEffectPos(myRectTransform, 40f, effectScaleValue) + (Vector3.up * 1.5f);

					BattleStageUtils.LookAtCamera(effectObject, playerSideEffectCamera.GetComponent<UnityEngine.Camera>(), 0f);
					BattleStageUtils.SetGameObjectLayer(effectObject, OnUIFxLayer);
					break;
				}
			case 6:
				{
					RectTransform firstRectTransform = playerControllers[0].GetComponent<RectTransform>();
					Vector3 firstWorldPosition = GetPlayerEffectPos(firstRectTransform, 40f, effectScaleValue) + (Vector3.up * 1.5f);
					RectTransform lastRectTransform = playerControllers[playerControllers.Length - 1].GetComponent<RectTransform>();
					Vector3 lastWorldPosition = GetPlayerEffectPos(lastRectTransform, 40f, effectScaleValue) + (Vector3.up * 1.5f);
					effectObject.transform.position = (firstWorldPosition + lastWorldPosition) / 2;

					BattleStageUtils.LookAtCamera(effectObject, playerSideEffectCamera.GetComponent<UnityEngine.Camera>(), 0f);
					BattleStageUtils.SetGameObjectLayer(effectObject, OnUIFxLayer);
					break;
				}
			case 7:
				{
					effectObject.transform.position += new Vector3(0f, 0f, targetObject.transform.position.z);
					break;
				}
			case 8:
				{
					// For example, a target z of 4 adds (0, 0, 6.5) to the effect.
					Vector3 targetPos = new Vector3(0f, 0f, targetObject.transform.position.z);
					Vector3 offset = new Vector3(0f, 0f, 2.5f);
					targetPos = targetPos + offset;
					effectObject.transform.position += targetPos;
					break;
				}
			case 9:
				{
					RectTransform myRectTransform = playerControllers[guardian.index].GetComponent<RectTransform>();
					effectObject.transform.position = GetPlayerEffectPos(myRectTransform, 40f, effectScaleValue) + (Vector3.up * 0.5f);

					BattleStageUtils.LookAtCamera(effectObject, playerSideEffectCamera.GetComponent<UnityEngine.Camera>(), 0f);
					BattleStageUtils.SetGameObjectLayer(effectObject, OnUIFxLayer);
					break;
				}
			// Like case 6, but the 0.5 unit rise is added after averaging instead of to each end.
			case 10:
				{
					RectTransform firstRectTransform = playerControllers[0].GetComponent<RectTransform>();
					Vector3 firstWorldPosition = GetPlayerEffectPos(firstRectTransform, 40f, effectScaleValue);
					RectTransform lastRectTransform = playerControllers[playerControllers.Length - 1].GetComponent<RectTransform>();
					Vector3 lastWorldPosition = GetPlayerEffectPos(lastRectTransform, 40f, effectScaleValue);
					effectObject.transform.position = ((firstWorldPosition + lastWorldPosition) / 2) + (Vector3.up * 0.5f);

					BattleStageUtils.LookAtCamera(effectObject, playerSideEffectCamera.GetComponent<UnityEngine.Camera>(), 0f);
					BattleStageUtils.SetGameObjectLayer(effectObject, OnUIFxLayer);
					break;
				}
			case 11:
				{
					GameObject enull = null;
					BattleStageUtils.SearchChildGameObject(targetObject, effectNull, ref enull);
					if (effectObject != null)
					{
						if (enull != null)
						{
							effectObject.transform.position += enull.transform.position;
						}
					}
					BattleStageUtils.SetGameObjectLayer(effectObject, OnUIFxLayer);
					break;
				}
			case 12:
				{
					GameObject enull = null;
					BattleStageUtils.SearchChildGameObject(targetObject, effectNull, ref enull);
					if (effectObject != null)
					{
						if (enull != null)
						{
							effectObject.transform.position += enull.transform.position;
							effectObject.transform.parent = enull.transform;
						}
					}
					BattleStageUtils.SetGameObjectLayer(effectObject, OnUIFxLayer);
					break;
				}
			case 13:
				{
					effectObject.transform.position += new Vector3(0f, 0f, targetObject.transform.position.z);
					BattleStageUtils.SetGameObjectLayer(effectObject, OnUIFxLayer);
					break;
				}
			case 14:
				{
					// Averages the center positions of the living enemy guardians and uses only
					// the mean y, with the target's z.
					GameObject[] enemies = BattlePlayer.Instance.Controller3D.GetGuardianObjects(CDXsidecode.ENEMY);
					List<UnityEngine.Vector3> posList = new List<UnityEngine.Vector3>();
					foreach (GameObject obj in enemies)
					{
						EnemyGuardianController e = obj.GetComponent<EnemyGuardianController>();
						if (e.DeadOrAliveState == GuardianDeadOrAliveState.Dead)
						{
							continue;
						}
						UnityEngine.Vector3 worldPos = UnityEngine.Vector3.zero;
						BattlePlayer.Instance.Controller3D.GetEnemyGuardiansWorldPosition(e.index, NullPartsType.Center, ref worldPos);
						posList.Add(worldPos);
					}
					UnityEngine.Vector3 midPos = UnityEngine.Vector3.zero;
					foreach (UnityEngine.Vector3 each in posList)
					{
						midPos += each;
					}
					midPos /= posList.Count;
					effectObject.transform.position += new UnityEngine.Vector3(0, midPos.y, targetObject.transform.position.z);
					BattleStageUtils.SetGameObjectLayer(effectObject, OnUIFxLayer);
					break;
				}
			default:
				CodexUtil.ELog("effectGraphicIsInvalid " + effectGraphic);
				break;
			}
		}

		/// <summary>
		/// Projects a UI element's position into the player-side effect camera's world. It converts
		/// to a screen point with the canvas camera, unprojects at depth screenZOffset, then pushes
		/// further along the camera-to-point direction. For example, depth 40 and distance 5 put
		/// the effect about 45 units out along that ray; attack effects pass 0, so they stay on the
		/// unprojected point.
		/// </summary>
		private Vector3 GetPlayerEffectPos(RectTransform rt, float screenZOffset, float camToEffectDistance)
		{
			Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(SingletonBase<ScreenManager>.Instance.CachedCanvas.worldCamera, rt.position);

			UnityEngine.Camera playerSideEffectCam = playerSideEffectCamera.GetComponent<UnityEngine.Camera>();
			Vector3 worldPosOfScreenPos = playerSideEffectCam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, screenZOffset));

			Vector3 toWorldPosDir = worldPosOfScreenPos - playerSideEffectCam.transform.position;
			toWorldPosDir.Normalize();
			return worldPosOfScreenPos + (toWorldPosDir * camToEffectDistance);
		}

		/// <summary>
		/// Holds one camera-work id and its delay from GetHitCameraWorkList. CameraWorkObject is
		/// filled by LoadCameraWork and destroyed by ApplyCameraWork when the animation ends.
		/// </summary>
		public class CameraWorkInfo
		{
			public int CamWorkId;

			public float DelayTime;

			public GameObject CameraWorkObject;
		}
	}
}
