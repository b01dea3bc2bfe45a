/*
 * Reward item display with a background effect that spins every frame and a reveal animation
 * started by SetAction. TweenKill cuts the running tweens short through Skip.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
	public class QuestItemCell : TweenEffectBase
	{
		[SerializeField]	private Image itemImage;
		[SerializeField]	private Image BGEffect;
		[SerializeField]	private Text itemNum;

		public void SetImage( Datapool.Staticdata.CodexRewardData reward )
		{
			itemImage.sprite = reward.Sprite();
			itemNum.text = reward.NumStr();
			itemImage.material = reward.Material();
		}
		
		private void Update()
		{
			// Rotates the background 400 degrees per second around Z, scaled by frame time.
			BGEffect.gameObject.transform.Rotate( 0, 0, Time.deltaTime * 400f );
		}

		public void SetAction()
		{
			StartCoroutine(Action());
		}
		
		/// <summary>
		/// The background scales to 1 and tints to opaque white over 0.3s. After 0.2s the item
		/// scales and tints to white over 0.2s. After another 0.2s the background fades to alpha 0.
		/// Each wait goes through WaitTimeOrSkip, so a skip can end it early.
		/// </summary>
		private IEnumerator Action()
		{
			TweenScale( BGEffect.gameObject, Vector3.one, 0.5f );
			Color afterColor = new Color(1, 1, 1, 1);
			TweenValue( BGEffect.gameObject, ChangeBGColor, BGEffect.color, afterColor, 0.3f );
			yield return StartCoroutine( WaitTimeOrSkip( 0.2f ) );

			TweenScale( itemImage.gameObject, Vector3.one, 0.2f );
			TweenValue( itemImage.gameObject, ChangeItemColor, itemImage.color, afterColor, 0.2f );
			yield return StartCoroutine( WaitTimeOrSkip( 0.2f ) );

			afterColor.a = 0;
			TweenValue( BGEffect.gameObject, ChangeBGColor, BGEffect.color, afterColor, 0.2f );
		}

		public void TweenKill()
		{
			Skip();
		}
		
		private void ChangeBGColor(Color col)
		{
			BGEffect.color = col;
		}

		private void ChangeItemColor(Color col)
		{
			itemImage.color = col;
		}
	}
}
