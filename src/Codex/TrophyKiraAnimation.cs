/*
 * Flashes four sparkle images again and again at random spots inside a rectangle centred on this
 * object's local origin. Initialize sets the rectangle size and hides the images. StartAnimation
 * gives each sparkle a staggered first delay, and after that each sparkle's Start method schedules
 * its own next run. Each run places the image, turns it, and fades its alpha to zero over a few
 * frames counted at 30 per second. Every tween and delayed call is attached to the image's
 * GameObject, so OnDestroy can cancel them by object and end the loops.
 */
using UnityEngine;

namespace Codex
{
	public class TrophyKiraAnimation : MonoBehaviour
	{
		[SerializeField]
		private UnityEngine.UI.Image kira1;

		[SerializeField]
		private UnityEngine.UI.Image kira2;

		[SerializeField]
		private UnityEngine.UI.Image kira3;

		[SerializeField]
		private UnityEngine.UI.Image kira4;

		float rectWidth = 100.0f;
		float rectHeight = 126.0f;

		/// <summary>
		/// The width and height bound GetRandomPos. The images stay hidden until their first flash
		/// activates them.
		/// </summary>
		public void Initialize(float width, float height)
		{
			rectWidth = width;
			rectHeight = height;

			kira1.gameObject.SetActive (false);
			kira2.gameObject.SetActive (false);
			kira3.gameObject.SetActive (false);
			kira4.gameObject.SetActive (false);
		}

		public void StartAnimation()
		{
			//表示開始まちまち
			LeanTween.delayedCall (kira1.gameObject, GetWaitFromFrame(0), ()=> {
				StartKira1Animation();
			});
			LeanTween.delayedCall (kira2.gameObject, GetWaitFromFrame(14), ()=> {
				StartKira2Animation();
			});
			LeanTween.delayedCall (kira3.gameObject, GetWaitFromFrame(6), ()=> {
				StartKira3Animation();
			});
			LeanTween.delayedCall (kira4.gameObject, GetWaitFromFrame(23), ()=> {
				StartKira4Animation();
			});
		}

		private void StartKira1Animation()
		{
			//角度を変更
			var startAngle = new Vector3 (0, 0, 190);
			var endAngle = new Vector3 (0, 0, 100);
			// The image turns from 190° to 100° and fades from 0.6 alpha to 0 over the same 9
			// frames (0.3 s), and the image then stays active but invisible until its next run.
			LeanTween.value(kira1.gameObject, OnKira1Angle, startAngle, endAngle, GetWaitFromFrame(9)).setEase (LeanTweenType.linear);

			//カラーを変更
			var startColor = new Color(1.0f, 1.0f, 1.0f, 0.6f);
			var endColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			LeanTween.value(kira1.gameObject, OnKira1Color, startColor, endColor, GetWaitFromFrame(9)).setEase (LeanTweenType.linear);

			OnKira1Position (GetRandomPos ());

			kira1.gameObject.SetActive (true);
			// Random.Range with int arguments excludes the maximum, so the next run starts 20 to
			// 22 frames (about 0.67–0.73 s) after this one began, which leaves a short gap after
			// the 9-frame fade.
			LeanTween.delayedCall (kira1.gameObject, GetWaitFromFrame (20 + UnityEngine.Random.Range (0, 3)), ()=> {
				if(this.gameObject != null)
				{
					StartKira1Animation();
				}
			});
		}

		private void StartKira2Animation()
		{
			//角度を変更
			var startAngle = new Vector3 (0, 0, 210);
			var endAngle = new Vector3 (0, 0, 120);
			LeanTween.value(kira2.gameObject, OnKira2Angle, startAngle, endAngle, GetWaitFromFrame(9)).setEase (LeanTweenType.linear);

			//カラーを変更
			var startColor = new Color(1.0f, 1.0f, 1.0f, 0.6f);
			var endColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			LeanTween.value(kira2.gameObject, OnKira2Color, startColor, endColor, GetWaitFromFrame(9)).setEase (LeanTweenType.linear);

			OnKira2Position (GetRandomPos ());

			kira2.gameObject.SetActive (true);
			LeanTween.delayedCall (kira2.gameObject, GetWaitFromFrame (20 + UnityEngine.Random.Range (0, 3)), ()=> {
				if(this.gameObject != null)
				{
					StartKira2Animation();
				}
			});
		}

		private void StartKira3Animation()
		{
			//角度を変更
			var startAngle = new Vector3 (0, 0, 180);
			var endAngle = new Vector3 (0, 0, 90);
			LeanTween.value(kira3.gameObject, OnKira3Angle, startAngle, endAngle, GetWaitFromFrame(11)).setEase (LeanTweenType.linear);

			//カラーを変更
			var startColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			var endColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			LeanTween.value(kira3.gameObject, OnKira3Color, startColor, endColor, GetWaitFromFrame(11)).setEase (LeanTweenType.linear);

			OnKira3Position (GetRandomPos ());

			kira3.gameObject.SetActive (true);
			LeanTween.delayedCall (kira3.gameObject, GetWaitFromFrame (24 + UnityEngine.Random.Range (0, 3)), ()=> {
				if(this.gameObject != null)
				{
					StartKira3Animation();
				}
			});
		}

		private void StartKira4Animation()
		{
			//角度を変更
			var startAngle = new Vector3 (0, 0, 250);
			var endAngle = new Vector3 (0, 0, 160);
			LeanTween.value(kira4.gameObject, OnKira4Angle, startAngle, endAngle, GetWaitFromFrame(14)).setEase (LeanTweenType.linear);

			//カラーを変更
			var startColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			var endColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			LeanTween.value(kira4.gameObject, OnKira4Color, startColor, endColor, GetWaitFromFrame(14)).setEase (LeanTweenType.linear);

			OnKira4Position (GetRandomPos ());

			kira4.gameObject.SetActive (true);
			LeanTween.delayedCall (kira4.gameObject, GetWaitFromFrame (19 + UnityEngine.Random.Range (0, 3)), ()=> {
				if(this.gameObject != null)
				{
					StartKira4Animation();
				}
			});
		}

		/// <summary>
		/// Converts a frame count at 30 frames per second into seconds for LeanTween; for example 9
		/// → 0.3.
		/// </summary>
		float GetWaitFromFrame(int flashframenum)
		{
			var wait = (float)flashframenum / 30.0f;
			return wait;
		}

		//--------------------------------
		//値更新処理(LeanTween)
		//--------------------------------
		void OnKira1Position(Vector3 kposition)
		{
			kira1.transform.localPosition = kposition;
		}

		void OnKira1Angle(Vector3 kangle)
		{
			// eulerAngles sets world rotation, while the position setters use local position.
			kira1.transform.eulerAngles = kangle;
		}

		//値更新処理(LeanTween)
		void OnKira1Color(Color col)
		{
			kira1.color = col;
		}

		//--------------------------------
		void OnKira2Position(Vector3 kposition)
		{
			kira2.transform.localPosition = kposition;
		}

		void OnKira2Angle(Vector3 kangle)
		{
			kira2.transform.eulerAngles = kangle;
		}

		//値更新処理(LeanTween)
		void OnKira2Color(Color col)
		{
			kira2.color = col;
		}

		//--------------------------------
		void OnKira3Position(Vector3 kposition)
		{
			kira3.transform.localPosition = kposition;
		}

		void OnKira3Angle(Vector3 kangle)
		{
			kira3.transform.eulerAngles = kangle;
		}

		void OnKira3Color(Color col)
		{
			kira3.color = col;
		}

		//--------------------------------
		void OnKira4Position(Vector3 kposition)
		{
			kira4.transform.localPosition = kposition;
		}

		void OnKira4Angle(Vector3 kangle)
		{
			kira4.transform.eulerAngles = kangle;
		}

		//値更新処理(LeanTween)
		void OnKira4Color(Color col)
		{
			kira4.color = col;
		}

		/// <summary>
		/// Picks a point centred on zero. With the default 100 × 126 rectangle, x falls in −50…50
		/// and y in −63…63; z is fixed at 1.
		/// </summary>
		private Vector3 GetRandomPos()
		{
			var x = UnityEngine.Random.Range (0.0f, rectWidth) - (rectWidth/2.0f);
			var y = UnityEngine.Random.Range (0.0f, rectHeight) - (rectHeight/2.0f);
			Vector3 pos = new Vector3 (x, y, 1.0f);
			return pos;
		}

		//--------------------------------
		// Unityイベント
		//--------------------------------
		void OnDestroy()
		{
			LeanTween.cancel (kira1.gameObject);
			LeanTween.cancel (kira2.gameObject);
			LeanTween.cancel (kira3.gameObject);
			LeanTween.cancel (kira4.gameObject);
		}
	}
}
