using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Codex.Operation;
using UnityEngine.UI;

namespace Codex
{
	/// <summary>
	/// Logging to the engine's Debug (the *OnDebugClient variants only on a debug client, the
	/// *OnlyEditor ones only in the editor build), JSON helpers over Newtonsoft and small UI helpers.
	/// </summary>
	public static class CodexUtil
	{
		/// <summary>Screen ids the shared code opens.</summary>
		public static class SCREEN_ID
		{
			public const int MAP_SCREEN_ID = 15;
		}

		#region logging

		public static void DLog(object message)
		{
			UnityEngine.Debug.Log(message);
		}

		public static void DLogFmt(string format, params object[] args)
		{
			UnityEngine.Debug.Log(string.Format(format, args));
		}

		public static void WLog(object message)
		{
			UnityEngine.Debug.LogWarning(message);
		}

		public static void ELog(object message)
		{
			UnityEngine.Debug.LogError(message);
		}

		public static void ELog(object message, Exception ex)
		{
			UnityEngine.Debug.LogError(message + " " + ex);
		}

		/// <summary>An error the developers want to see; logged as an error.</summary>
		public static void DError(object message)
		{
			UnityEngine.Debug.LogError(message);
		}

		/// <summary>An error about a default value that had to be used.</summary>
		public static void EdefLog(object message)
		{
			UnityEngine.Debug.LogError(message);
		}

		public static void DLogOnDebugClient(object message)
		{
			if (CodexFlags.IS_DEBUG_MENU_USE)
			{
				UnityEngine.Debug.Log(message);
			}
		}

		public static void WLogOnDebugClient(object message)
		{
			if (CodexFlags.IS_DEBUG_MENU_USE)
			{
				UnityEngine.Debug.LogWarning(message);
			}
		}

		public static void DLogOnlyEditor(object message)
		{
#if UNITY_EDITOR
			UnityEngine.Debug.Log(message);
#endif
		}

		public static void DebugLogStopWatchElapsedTimeOnlyEditor(string message, System.Diagnostics.Stopwatch sw, Color color)
		{
#if UNITY_EDITOR
			UnityEngine.Debug.Log(message + " : " + sw.ElapsedMilliseconds + "ms");
#endif
		}

		/// <summary>Milliseconds since the last reset, as text; restarts the watch.</summary>
		public static string OutputElapsedMillSecAndReset(System.Diagnostics.Stopwatch sw)
		{
			return sw.OutputElapsedMillSecAndReset().ToString();
		}

		#endregion

		#region json

		public static T ToObject<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}

		public static string ConvertJson(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		/// <summary>Readable JSON for logs; never throws.</summary>
		public static string DebugToJson(object obj)
		{
			try
			{
				return JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings
				{
					ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
				});
			}
			catch (Exception ex)
			{
				return "DebugToJson failed: " + ex.Message;
			}
		}

		/// <summary>Writes a debug dump under the app's data folder.</summary>
		public static void WriteToFile(string fileName, string content)
		{
			try
			{
				File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), content ?? string.Empty);
			}
			catch (Exception ex)
			{
				WLog("WriteToFile " + fileName + " : " + ex.Message);
			}
		}

		#endregion

		#region ui

		public static void CreateBuffIcon(Image icon, int buffIcon)
		{
			if (icon == null)
			{
				return;
			}
			icon.sprite = SpriteLoader.loadSprite("condition_" + buffIcon);
			icon.enabled = icon.sprite != null;
		}

		public static Sprite ElementSprite(int element)
		{
			return SpriteLoader.loadSprite("battle_attribute" + element);
		}

		public static Sprite TurnSprite(int num)
		{
			return SpriteLoader.loadSprite("battle_turn" + num);
		}

		/// <summary>Fills a bar image to now/max.</summary>
		public static void SetBarLength(Image bar, float now, float max)
		{
			if (bar == null)
			{
				return;
			}
			bar.fillAmount = max <= 0f ? 0f : Mathf.Clamp01(now / max);
		}

		public static void SetScale(Transform target, Vector3 scale)
		{
			target.localScale = scale;
		}

		public static void SetPositionX(RectTransform target, float x)
		{
			var pos = target.localPosition;
			pos.x = x;
			target.localPosition = pos;
		}

		/// <summary>Fog and ambient light back to the plain screen settings (battle stages change them).</summary>
		public static void UpdateRenderSettings(Material skybox = null)
		{
			RenderSettings.fog = false;
			RenderSettings.ambientIntensity = 1f;
			RenderSettings.reflectionIntensity = 1f;
		}

		/// <summary>"1234567" → "1,234,567".</summary>
		public static string NumChangeCommaStr(long num)
		{
			return num.ToString("#,0");
		}

		public static string NumChangeCommaStr(string num)
		{
			long value;
			return long.TryParse(num, out value) ? NumChangeCommaStr(value) : num;
		}

		/// <summary>The count a menu badge shows (0 hides it).</summary>
		public static int GetBadgeNum(BADGE_TYPE type)
		{
			var root = DATAPOOL.ROOT;
			if (root == null)
			{
				return 0;
			}
			switch (type)
			{
				case BADGE_TYPE.PRESENT:
					return root.presentbox_enum != null && root.presentbox_enum.unread != null ? root.presentbox_enum.unread.Length : 0;
				case BADGE_TYPE.FRIEND:
					return root.notice_friend_request;
				case BADGE_TYPE.TROPHY:
					return root.new_trophy != null ? root.new_trophy.Length : 0;
				default:
					// Gacha, shop and event badges come with the server's notice_badge, which no
					// request of this client fills.
					return 0;
			}
		}

		#endregion
	}
}
