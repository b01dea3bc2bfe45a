/*
 * Extends the guardian controller for the player side, where each guardian has its own camera
 * framing its face. Death disables the camera one frame later, turns on a grayscale effect and
 * resets the framing. Dying makes the camera background opaque and loops a red channel-mixer
 * pulse, which any other state stops and zeroes. MyCamera must be set before state or turn
 * changes, since they use it directly; setting it applies the default background.
 */
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace Codex
{
	public class PlayerGuardianController : GuardianController
	{
		private float activeoffsetY;

		public override void SetGuardianDeadOrAlive(GuardianDeadOrAliveState state)
		{
			base.SetGuardianDeadOrAlive(state);

			Animator animator = this.gameObject.GetComponent<Animator>();
			bool isDead = state == GuardianDeadOrAliveState.Dead;
			
			if (isDead)
			{
				SetIsMyTurn(false);
			}

			// The camera toggle is deferred to the next frame, and the subscription is tied to
			// this object's lifetime.
			Observable.NextFrame()
	            .Subscribe(_ => {
	                myCamera.enabled = !isDead;
	            })
	            .AddTo(this.gameObject);
			
			if (myCamera != null)
			{
				CC_Grayscale cCGrayscale = myCamera.gameObject.GetComponent<CC_Grayscale>();
				if (cCGrayscale != null)
				{
					cCGrayscale.enabled = isDead;
				}
			}

			if (state == GuardianDeadOrAliveState.Dying)
			{
				myCamera.backgroundColor = new Color(defaultCameraBGColor, defaultCameraBGColor, defaultCameraBGColor, dyingCameraBGAlpha);
				if (dyingFxLoop == null)
				{
					// Loops 0 to 80 over 0.7 seconds and back until killed; the null check stops
					// repeated Dying calls from stacking loops.
					dyingFxLoop = DOVirtual.Float(0, 80, 0.7f, OnUpdateConstantRed).SetLoops(-1, LoopType.Yoyo);
				}
			}
			else
			{
				if (dyingFxLoop != null)
				{
					dyingFxLoop.Kill(false);
					dyingFxLoop = null;
				}

				if (channelMixer != null)
				{
					channelMixer.constantR = 0;
				}
				myCamera.backgroundColor = new Color(defaultCameraBGColor, defaultCameraBGColor, defaultCameraBGColor, defaultCameraBGAlpha);
			}
		}

		private DG.Tweening.Tweener dyingFxLoop = null;
		private CC_ChannelMixer channelMixer = null;

		void Start()
		{
			if (myCamera != null)
			{
				// Read from the camera once in Start; the red pulse writes to it on every tween
				// update.
				channelMixer = myCamera.GetComponent<CC_ChannelMixer>();
			}
		}

		public void OnUpdateConstantRed(float value)
		{
			channelMixer.constantR = value;
		}

		void OnDestroy()
		{
			if (dyingFxLoop != null)
			{
				dyingFxLoop.Kill(false);
				dyingFxLoop = null;
			}

			if (this.MyCamera != null)
			{
				// Clears the camera's render-texture target before the reference is dropped.
				this.MyCamera.targetTexture = null;
				this.MyCamera = null;
			}
		}

		private Camera myCamera = null;
		public Camera MyCamera
		{
			get
			{
				return myCamera;
			}
			set {
				myCamera = value;
				if (myCamera != null)
				{
					myCamera.backgroundColor = new Color(defaultCameraBGColor, defaultCameraBGColor, defaultCameraBGColor, defaultCameraBGAlpha);
				}
			}
		}

		public Vector3 FacePos;

		private readonly float defaultCameraBGColor = 0.619607843f;
		private readonly float defaultCameraBGAlpha = 0.498039216f;
		private readonly float dyingCameraBGAlpha = 1f;

		private float defaultOrthographicSize = 0.7f;

		public float GetFacePosHeight(bool isMyTurn)
		{
			// Only the active turn adds the offset: FacePos.y 1.2 with offset 0.3 gives 1.5.
			return isMyTurn == false ? FacePos.y : FacePos.y + activeoffsetY;
		}

		public float GetFacePosX()
		{
			return FacePos.x;
		}
		public void SetIsMyTurn(bool isMyTurn)
		{
			// Restores the stored zoom and moves only the camera's y, keeping its x and z.
			myCamera.orthographicSize = defaultOrthographicSize;
			var position = myCamera.transform.position;
			position.y = GetFacePosHeight(isMyTurn);
			myCamera.transform.position = position;
		}
		public void SetOrthographicSize(float defaultsize){
			// Stored so later SetIsMyTurn calls keep this size.
			defaultOrthographicSize = defaultsize;
			myCamera.orthographicSize = defaultOrthographicSize;
		}


		public void SetActiveOffsetY(float offsety)
		{
			activeoffsetY = offsety;
		}
	}
}
