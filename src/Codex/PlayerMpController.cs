using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using UniRx;

namespace Codex
{
	/// <summary>
	/// 封印状態と通常状態で読み込むスプライトが違う。
	/// </summary>
	public class PlayerMpController : Object2D {
		
		
		[ReadOnly]
		[SerializeField]
		private int currentMp;
		
		[ReadOnly]
		[SerializeField]
		private bool isSealed = false;
		
		[SerializeField]
		private GameObject addtiveMpRes;
		
		
		public void SetMp(int mp)
		{	
			// The value is stored at once so that calls made during a running tween build on it.
			var previousMp = currentMp;
			currentMp = mp;
			
			// A new animation object is added as a child on every call and removes itself when its
			// tween completes.
			var addMp = gameObject.Add (addtiveMpRes).GetComponent<PlayerMpAnimation> ();

			addMp.StartAnimationAsync ()
				.Subscribe (x => {
				
					// The sprite changes only after the tween completes; the check below compares
					// against the value held before this call.
					image.sprite = loadMpSprite (mp);

				})
				.AddTo (gameObject);
			
			
			// When the value does not rise, the pop is cancelled at once; passing true still fires
			// completion, so the sprite updates without the enlarge effect.
			if (previousMp >= mp) {
				LeanTween.cancel (addMp.gameObject, true);
			}
		}
		
		/// <summary>
		/// 指定数MP加算
		/// </summary>
		public void AddMp(int addValue)
		{
			var result = currentMp + addValue;
			
			// MP is capped at 10; there is no lower bound, so a negative addValue can go below
			// zero.
			if (result > 10) {
				
				result = 10;
			}
			
			SetMp (result);
		}
		/// <summary>
		/// sealedに応じてmp描画スプライトを変更。
		/// </summary>
		private Sprite loadMpSprite(int mp)
		{	
			// Sprite names follow the MP value, and the sealed look adds the suffix "a".
			var name = "battle_frame_mp" + mp;
			
			if (isSealed)
				name += "a";
			
			return SpriteLoader.loadSprite (name);
		}
		/// <summary>
		/// 封印済み表示
		/// 封印されている状態のスプライトを使う
		/// </summary>
		public void SealedMark()
		{
			this.isSealed = true;
			// Re-applies the current value so only the sprite changes; an equal value skips the
			// pop.
			SetMp (this.currentMp);
		}
		/// <summary>
		/// 封印済み表示を解除する
		/// </summary>
		public void SealedMarkDisable()
		{
			this.isSealed = false;
			SetMp (this.currentMp);
		}
	
	}
}
