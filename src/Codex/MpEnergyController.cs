/*
 * Renders an energy gauge as a row of slot images, taken in order from the children of "Panel";
 * slot index i is lit when i is below the current amount. Each slot shows one of four sprites
 * keyed by the MP_ constants: normal, about to be used, lacking, or sealed. SetMp fades in gains.
 * SetUseMp fades out spent slots and then redraws through SetCurrentMp. OnPointerEvent previews a
 * cost. While sealed, slots that are not otherwise shown display the seal sprite.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using UniRx;
using UnityEngine.EventSystems;

namespace Codex
{
	/// <summary>
	/// 戦闘画面でMP表示時にアタッチされているスクリプト
	/// </summary>
	public class MpEnergyController : Object2D , IRecieveUserAction
	{
		#region var

		const int MP_NORMAL = 1;
		const int MP_USING = 2;
		const int MP_LACK = 3;
		const int MP_SEAL = 4;

        /// <summary>
        /// 現在のエナジー
        /// </summary>
        [SerializeField, ReadOnly]
		private int currentMp;

		/// <summary>
		/// MPのスプレート
		/// </summary>
		[SerializeField]
		Sprite battle_mp1 = default(Sprite);
		[SerializeField]
		Sprite battle_mp2 = default(Sprite);
		[SerializeField]
		Sprite battle_mp3 = default(Sprite);
		[SerializeField]
		Sprite battle_mp4 = default(Sprite);
		/// <summary>
		/// エナジーゲージのリスト
		/// </summary>
		List<Image> energy = default(List<Image>);

		/// <summary>
		/// 各マナ状態のスプレート
		/// </summary>
		Dictionary<int,Sprite> mpSprites = new Dictionary<int,Sprite>();

		/// <summary>
		/// エナジーが封印中か
		/// </summary>
		bool isSeal = false;

		#endregion

		#region function

		protected override void Awake()
		{
			//エナジーゲージ取得
			var gameObj = gameObject.Child("Panel");
			// The sibling order of the Panel children defines the slot order.
			energy = gameObj.Children().OfComponent<Image>().ToList();
			// The sprites are registered here, so indexing mpSprites in any method that runs
			// before Awake throws for a missing key.
			mpSprites.Add (MP_NORMAL, battle_mp1);
			mpSprites.Add (MP_USING, battle_mp2);
			mpSprites.Add (MP_LACK,battle_mp3);
			mpSprites.Add (MP_SEAL,battle_mp4);
		}

		/// <summary>
		/// エナジーをセットする
		/// </summary>
		public void SetMp(int curMp, int newMp)
		{
			this.gameObject.SetActive (true);
			currentMp = curMp;

			foreach (var img in energy) {
				img.sprite = mpSprites [MP_NORMAL];
			}

			// This is a lazy query; each foreach below re-enumerates energy and pairs every image
			// with its slot index.
			var imageIndex = energy.Select ((x, index) => new{ image=x,i = index });

			foreach (var x in imageIndex.Where(x => x.i < currentMp)) {
				x.image.SetAlpha (1f);
				x.image.enabled = true;
			}

			// Example with curMp 2 and newMp 5: slots 0 and 1 are shown at full alpha, slots 2 to
			// 4 fade in from 0 to 1 over 0.5 seconds, and slots from 5 on are hidden or sealed.
			foreach (var x in imageIndex.Where(x=> x.i < newMp).Where(x=> x.i >= currentMp).Select(x=>x.image)) {
				LeanTween.alpha(x.rectTransform, 1, 0.5f).setFrom(0f);
				x.enabled=true;
			}

			foreach (var x in imageIndex.Where(x => x.i >= newMp)) {
				// Reads the stored seal flag, which only SetCurrentMp changes.
				if (isSeal == true) {
					x.image.enabled = true;
					x.image.SetAlpha (1f);
					x.image.sprite = mpSprites [MP_SEAL];
				} else {
					x.image.enabled = false;
				}
			}

			currentMp = newMp;
		}

		/// <summary>
		/// Redraws every slot immediately without tweens and stores the given seal flag.
		/// </summary>
		public void SetCurrentMp(int mp, bool isSealed=false)
		{
			currentMp = mp;
			isSeal = isSealed;

			var imageIndex = energy.Select ((x, index) => new{ image=x,i = index });

			foreach (var x in imageIndex.Where(x => x.i < currentMp)) {
				x.image.enabled = true;
				x.image.SetAlpha (1f);
				x.image.sprite = mpSprites [MP_NORMAL];
			}

			foreach (var x in imageIndex.Where(x => x.i >= currentMp)) {
				if (isSealed==true) {
					x.image.enabled = true;
					x.image.SetAlpha (1f);
					x.image.sprite = mpSprites [MP_SEAL];
				} else {
					x.image.enabled = false;
				}
			}
		}

		/// <summary>
		/// エナジーを消費する
		/// </summary>
		public void SetUseMp(int useMp)
		{
			// Example with currentMp 5 and useMp 2: Skip(3).Take(2) selects slots 3 and 4, which
			// fade to alpha 0 over 0.5 seconds.
			var enableEnergys = energy.Skip (currentMp - useMp).Take (useMp);
			foreach (var img in enableEnergys) {
				var tween = LeanTween.alpha (img.rectTransform, 0, 0.5f);
				tween.setEase(LeanTweenType.easeInCirc);
				img.enabled=true;
			}
			// The callback reads currentMp when it fires, after the fades, and redraws with the
			// reduced amount while keeping the current seal state.
			LeanTween.delayedCall(0.5f, ()=>{SetCurrentMp(currentMp- useMp, isSeal);});
		}


		/// <summary>
		/// ポインターイベントがあった場合
		/// </summary>
		public void OnPointerEvent(PointerEvent pointerEvent ,int useMp)
		{
			//一旦すべての画像を消去してから以下の動作をする
			energy.ForEach( img => {
				img.enabled = false;
			});

			var imageIndex = energy.Select ((x, index) => new{ image=x,i = index });
			// Clamped at zero so that Take never gets a negative count when the cost exceeds the
			// amount.
			var remain = (currentMp - useMp) >=0 ? currentMp - useMp : 0;

			//残ったマナ、使用するマナ、足りなくなるマナ、封印マナに分ける
			var remainMans = imageIndex.Where (x => x.i < currentMp).Take (remain);
			foreach (var man in remainMans) {
				man.image.sprite = mpSprites [MP_NORMAL];
				man.image.enabled = true;
			}

			// Example with currentMp 5 and useMp 2: remain is 3, slots 0 to 2 keep the normal
			// sprite, and slots 3 and 4 get the using sprite.
			var useMans = imageIndex.Where (x => x.i <= currentMp).Skip (remain).Take (useMp);
			foreach (var man in useMans) {
				man.image.sprite = mpSprites [MP_USING];
				man.image.enabled = true;
			}

			// Slots from currentMp up to useMp - 1 are the shortfall; for example, currentMp 2 and
			// useMp 4 mark slots 2 and 3 as lacking.
			var lackMans = imageIndex.Where( x => x.i < useMp).Where( x => x.i >= currentMp);
			foreach (var man in lackMans) {
				man.image.sprite = mpSprites [MP_LACK];
				man.image.enabled = true;
				man.image.SetAlpha (1f);
			}

			// Runs last, so only the slots that the three passes above left disabled receive the
			// seal sprite.
			if (isSeal == true) {
				energy.Where (img => img.enabled == false).ForEach (img => {
					img.enabled = true;
					img.SetAlpha(1f);
					img.sprite = mpSprites[MP_SEAL];
				});
			}
		}

		#endregion
	}
}
