using System;

using UnityEngine;
using UnityEngine.UI;

#if _CODEXEDITOR
using UnityEditor;
#endif

using LitJson;

namespace Codex
{
	/// <summary>
	/// ADVのキャラクター
	/// </summary>
	public class ADVChara : MonoBehaviour
	{
		// SerializeField
		[SerializeField]
		Image Char;		// キャラ画像
		[SerializeField]
		RectTransform CharPos;	// キャラ座標

		[SerializeField]
		Image Face;		// 表情画像

		[SerializeField]
		Image Bg;		// キャラ背景画像
		[SerializeField]
		GameObject netNoise;
		[SerializeField]
		GameObject LiveIcon;
		[SerializeField]
		CanvasGroup groop;
		[SerializeField]
		Mask mask;
		[SerializeField]
		Image maskRect;

		public RectTransform pos
		{
			get { return CharPos; }
		}

		/// <summary>
		/// キャラクター情報からキャラクターを初期化
		/// </summary>
		public void InitChar(int charaId, bool isLight, int faceType, bool isWindow)
		{
			Bg.enabled = isWindow;
			netNoise.SetActive(isWindow);
			mask.enabled = isWindow;
			maskRect.enabled = isWindow;
			LiveIcon.SetActive(isWindow);

			Char.material = null;
			string charFileName = "chara" + charaId.ToString();

			// キャラ画像表示
			groop.alpha = 0;
			if (charaId != 0)
			{
				Char.sprite = ADVController.Instance.GetCharacterSprite(charFileName);
				Char.material = ADVController.Instance.GetCharacterMaterial(charFileName);
				groop.alpha = 1;
			}

			// 明暗切り替え
			if (isLight)
			{
				Char.color = new Color(1f, 1f, 1f, Char.color.a);
				Face.color = new Color(1f, 1f, 1f, Char.color.a);
			}
			else
			{
				Char.color = new Color(0.5f, 0.5f, 0.5f, Char.color.a);
				Face.color = new Color(0.5f, 0.5f, 0.5f, Char.color.a);
			}

			// 顔アイコン
			if (faceType == 0)
			{
				Face.enabled = false;
			}
			else
			{
				Face.enabled = true;
				string str = charFileName + "_" + faceType.ToString();
				Face.sprite = SpriteLoader.loadSprite(str);
				Face.material = SpriteLoader.MaskMat(str);
				Face.enabled = true;
			}
		}

		/// <summary>
		/// 削除時にキャラ画像をOFF
		/// </summary>
		void OnDestroy()
		{
			Char.sprite = null;
			Char.material = null;
		}
	}
}
