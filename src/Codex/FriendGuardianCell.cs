/*
 * Fills a guardian icon cell in one of two ways. CreateGuardianAsObservable builds a
 * PlayerGuardianInfo from cached guardian data, sets level, element and thumbnail, and wires a
 * long press to open the guardian detail screen with that info. SetPlayerGuardian only swaps the
 * sprites from a Player_guardian and hides the level widgets.
 */
#pragma warning disable 1591

namespace Codex
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;
	using GIGALE;
	using Datapool.Staticdata;
	using UnityEngine.SceneManagement;
	using UnityEngine.ScreenManagement;

	public class FriendGuardianCell : MonoBehaviour
	{
		[SerializeField]
		private Image Thumnail = null;

		[SerializeField]
		private Image Element = null;

        [SerializeField]
        private Image TextBack = null;

        [SerializeField]
        private GameObject Lv = null;

		[SerializeField]
		private Text Level = null;

		[SerializeField]
		private ObservableLongPointerDownTrigger longDown = null;

		public PlayerGuardianInfo guardianInfo { get; private set; }

		public IObservable<Unit> CreateGuardianAsObservable(cache_gd_t data)
		{
			// With false the observable emits a single Unit when the coroutine ends, which here is
			// right after the fill.
			return Observable.FromCoroutine(() => CreateGuardian(data), false);
		}

		private IEnumerator CreateGuardian(cache_gd_t data)
		{
			guardianInfo = new PlayerGuardianInfo(data);

			this.Level.text = data.level.ToString();
			this.Element.sprite = guardianInfo.elementSprite();
			this.Thumnail.enabled = false;
			// Keeps the sprite already on the image when the guardian has no thumbnail.
			this.Thumnail.sprite = guardianInfo.thumbnail() != null ? guardianInfo.thumbnail() : this.Thumnail.sprite;
			this.Thumnail.material = guardianInfo.sd.IconMaterial();
			this.Thumnail.enabled = true;

			// The subscription lives as long as this cell's GameObject.
			this.onLongDownAsObservable().Subscribe(cell => {
				SingletonBase<ScreenManager>.Instance.PushScreen((int)ScreenID.GUARDIAN_DETAIL, new GuardianDetailScreen.GuardianDetailSetting(this.guardianInfo, false), LoadSceneMode.Single).Subscribe().AddTo(this);
			}).AddTo(gameObject);

			yield break;
		}

		private IObservable<FriendGuardianCell> onLongDownAsObservable()
		{
			return this.longDown.OnLongPointerDownAsObservable().Select(_ => this);
		}

		public void SetPlayerGuardian(Player_guardian guardian)
		{
			this.Thumnail.sprite = guardian.thumbnail();
			this.Element.sprite = guardian.elementSprite();
			// Level, Lv and TextBack are null-checked only here, so this path also works on cells
			// that lack those objects.
			if (Level != null) {
				this.Level.enabled = false;
			}
			if (Lv != null) {
				this.Lv.SetActive(false);
			}
			if (TextBack != null) {
				this.TextBack.enabled = false;
			}
		}
	}
}
#pragma warning restore 1591
