/*
 * Applies per-stage fog and ambient lighting from the battlefield static data keyed by field
 * index. It also sets up lights found by tag so each kind lights only its own layers, with shadows
 * off. InitRenderSettings turns fog off and logs when the key is missing. InitLightShadow finds
 * only tagged lights present in the scene when it is called.
 */
using UnityEngine;

namespace Codex
{
	public class StageRenderSetting{
		//ステージ背景を設定するメソッド
		public static void InitRenderSettings(string fieldIndex) {
			if (DATAPOOL.ROOT.Battlefieldsetting != null && DATAPOOL.ROOT.Battlefieldsetting.ContainsKey(fieldIndex))
			{
				Datapool.Staticdata.Battlefieldsetting renderSetData = DATAPOOL.ROOT.Battlefieldsetting[fieldIndex];

				RenderSettings.fog = true;
				// Only the first colour entry is used, and alpha defaults to 1.
				Color fogColor = new Color(renderSetData.fog_col[0].r, renderSetData.fog_col[0].g, renderSetData.fog_col[0].b);
				RenderSettings.fogColor = fogColor;

				// Mode 0 turns fog off again; any value outside 0 to 3 leaves fog on with the
				// previous fogMode.
				switch (renderSetData.fog_mode)
				{
					case 0:
						RenderSettings.fog = false;
						break;
					case 1:
						RenderSettings.fogMode = FogMode.Linear;
						RenderSettings.fogStartDistance = renderSetData.fog_start;
						RenderSettings.fogEndDistance = renderSetData.fog_end;
						break;
					case 2:
						RenderSettings.fogMode = FogMode.Exponential;
						break;
					case 3:
						RenderSettings.fogMode = FogMode.ExponentialSquared;
						break;
				}
				// Density is set for every mode; linear fog uses the start and end distances
				// instead.
				RenderSettings.fogDensity = renderSetData.fog_density;

				Color renderLightColor = new Color(renderSetData.amb_col[0].r, renderSetData.amb_col[0].g, renderSetData.amb_col[0].b);
				RenderSettings.ambientSkyColor = renderLightColor;
				RenderSettings.ambientIntensity = renderSetData.amb_intensity;
				RenderSettings.reflectionIntensity = renderSetData.reflec_intensity;
			}
			else
			{
				RenderSettings.fog = false;
				CodexUtil.WLog("StageRenderSettingError");
			}
		}

		//ステージライトを設定するメソッド
		public static void InitLightShadow(GameObject battleMap)
		{
			// If Map were layer 8, the mask would be 1 << 8 = 256, so only Map objects are lit.
			int mapLightCullingMask = 1 << LayerMask.NameToLayer("Map");

			//マップライト（太陽）
			GameObject[] mapLights = GameObject.FindGameObjectsWithTag("MapLight");
			foreach (GameObject mapLight in mapLights)
			{
				Light light = mapLight.GetComponent<Light>();
				if (light != null)
				{
					light.enabled = true;
					light.cullingMask = mapLightCullingMask;
					light.shadows = LightShadows.None;
				}
			}

			//マップ：影を受ける
			if (battleMap != null)
			{
				// The map receives shadows but casts none.
				Renderer[] renderers = battleMap.GetComponentsInChildren<Renderer>();
				foreach (Renderer r in renderers)
				{
					r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
					r.receiveShadows = true;
				}
			}

			//プレイヤーライト
			GameObject[] playerLights = GameObject.FindGameObjectsWithTag("PlayerLight");
			foreach (GameObject playerLight in playerLights)
			{
				// Starting from -1 (all bits set) and clearing bits lights every layer except Map,
				// DropItem and Default. An unknown layer name gives -1, which & 31 turns into 31,
				// clearing bit 31.
				int cullingMask = -1;
				cullingMask &= ~(1 << (LayerMask.NameToLayer("Map") & 31));
				cullingMask &= ~(1 << (LayerMask.NameToLayer("DropItem") & 31));
				cullingMask &= ~(1 << (LayerMask.NameToLayer("Default") & 31));
				Light light = playerLight.GetComponent<Light>();
				if (light != null)
				{
					light.enabled = true;
					light.cullingMask = cullingMask;
					light.shadows = LightShadows.None;
				}
			}
			
			//エネミーライト
			GameObject[] enemyLights = GameObject.FindGameObjectsWithTag("EnemyLight");
			foreach (GameObject enemyLight in enemyLights)
			{
				// The same pattern for enemy lights, excluding PlayerGuardian instead of Default.
				int cullingMask = -1;
				cullingMask &= ~(1 << (LayerMask.NameToLayer("Map") & 31));
				cullingMask &= ~(1 << (LayerMask.NameToLayer("DropItem") & 31));
				cullingMask &= ~(1 << (LayerMask.NameToLayer("PlayerGuardian") & 31));
				Light light = enemyLight.GetComponent<Light>();
				if (light != null)
				{
					light.enabled = true;
					light.cullingMask = cullingMask;
					light.shadows = LightShadows.None;
				}
			}
			
			//落し物ライト
			GameObject[] dropItemLights = GameObject.FindGameObjectsWithTag("DropItemLight");
			foreach (GameObject dropItemLight in dropItemLights)
			{
				Light light = dropItemLight.GetComponent<Light>();
                if (light != null) {
					light.enabled = true;
					// Drop-item lights affect only the DropItem layer.
					light.cullingMask = 1 << LayerMask.NameToLayer("DropItem");
                    light.shadows = LightShadows.None;
				}
			}
		}
	}
}
