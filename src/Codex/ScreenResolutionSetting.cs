/*
 * Records the display's native resolution and switches fullscreen to a chosen height while keeping
 * the current aspect ratio. The chosen height type is stored separately through PlayerPrefsData.
 * Call SetNativeResolution before ChangeScreenResolution with Default, or NativeResolution is
 * still the default (0,0) vector and the height becomes 0.
 */
using UniRx;
using UnityEngine;
using SampleClassLibrary;
using Datapool;
using Datapool.Staticdata;

namespace Codex
{
	public class ScreenResolutionSetting
	{
        public static Vector2 NativeResolution { get; private set; }

        public static void SetNativeResolution()
        {
            Resolution maxResolution = Screen.currentResolution;
            NativeResolution = new Vector2(maxResolution.width, Screen.currentResolution.height);
        }

		public static void ChangeScreenResolution(ScreenHeightType type)
		{
			// The ratio comes from the current resolution and is reused for the new width. For
			// example, 1920x1080 gives 1.777…, so HD_720 yields a width of (int)(720 × 1.777…) =
			// 1280.
			float ratio = (float)Screen.currentResolution.width / (float)Screen.currentResolution.height;
			int nowScreenHeight = Screen.currentResolution.height;
			switch (type)
            {
				case ScreenHeightType.Default:
                    {
                        nowScreenHeight = (int)NativeResolution.y;
                        break;
                    }
				case ScreenHeightType.FullHD_1080:
                    {
                        nowScreenHeight = 1080;
                        break;
                    }
				case ScreenHeightType.HD_720:
                    {
                        nowScreenHeight = 720;
                        break;
                    }
				case ScreenHeightType.SD_480:
                    {
                        nowScreenHeight = 480;
                        break;
                    }
				// Invalid only logs. nowScreenHeight keeps the current height, so the resolution
				// is set again at its present size.
				case ScreenHeightType.Invalid:
                    {
                        CodexUtil.ELog("ScreenResolutionSettingError");
                        break;
                    }
			}
			int nowScreenWidth = (int)(nowScreenHeight * ratio);
			Screen.SetResolution(nowScreenWidth, nowScreenHeight, true);

			string str = "ScreenResolution Changed " + nowScreenWidth + ":" + nowScreenHeight;
			CodexUtil.DLog(str.Color(Color.green));
		}

        /// <summary>
        /// Only stores the choice. ChangeScreenResolution must be called separately to apply it.
        /// </summary>
        public static void SaveScreenHeightType(ScreenHeightType type)
        {
            PlayerPrefsData.ScreenHeightTypeSet = type;
        }

        public static ScreenHeightType GetCurrentScreenHeightType()
        {
            return PlayerPrefsData.ScreenHeightTypeSet;
        }
    }
}
