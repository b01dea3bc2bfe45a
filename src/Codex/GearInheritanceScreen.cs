/*
 * Confirmation screen for moving a slot from a material gear into a base gear.
 * BeforeInitializeScreen loads the sprite sheet and the sound effect, then reads the
 * InheritanceSetting argument to fill both gear sets, the rank comparison text and the navigation
 * arrow. In every method here, selectIndex[0] is the material slot and selectIndex[1] is the base
 * slot. Tapping Decide runs InheritanceSeqence, which calls the GearImplant API, plays the effect
 * until it ends, removes it, and opens the result dialog with the returned gear.
 */
using System;
using System.Collections;
using System.Linq;
using CONSTPARAM;
using Datapool;
using Datapool.Staticdata;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;


namespace Codex
{
	public class GearInheritanceScreen : ScreenBase
	{
		/// <summary>
		/// The same sound effect ID is preloaded in PreloadEffectSE and played when the effect
		/// starts.
		/// </summary>
		private const int SE_ID_GEAR_INHERITANCE = 232;


		[SerializeField]
		private GearSet BaseSet;
		[SerializeField]
		private GearSet MaterialSet;
		[SerializeField]
		private Image[] Navigations;
		[SerializeField]
		private Text RankStateText;

		[SerializeField]
		private Button DecideButton;
		[SerializeField]
		private GameObject InheritanceEffect;
		[SerializeField]
		private GameObject InheritanceDialog;

		bool isBaseGear;
		InheritanceSetting setting;
		/// <summary>
		/// Holds the effect only while it is playing, so that OnReleaseResources can destroy it if
		/// the screen is released during the animation.
		/// </summary>
		GearInheritanceEffecrt inheritanceEffect;

		/// <summary>
		/// Befores the initialize screen.
		/// </summary>
		/// <returns>The initialize screen.</returns>
		/// <param name="initialRequestDataAsObservable">Initial request data as observable.</param>
		protected override IEnumerator BeforeInitializeScreen (IObservable<UniRx.Unit> initialRequestDataAsObservable)
		{
			// 読み込むスプライトのリストを作成し、ロードする. 全画面で共通のUIに使うスプライト.
			yield return SpriteLoader.LoadSpriteSheet (CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this).StartAsCoroutine ();
			//SE類を読み込む.
			yield return PreloadEffectSE ().StartAsCoroutine ();

			setting = Argument as InheritanceSetting;
			BaseSet.SetData (setting.BaseInfo);
			MaterialSet.SetData (setting.materialInfo);
			RankStateTextInit ();
			SetNavigation (setting.selectIndex);

		}

		/// <summary>
		/// Initials the request data.
		/// </summary>
		/// <returns>The request data.</returns>
		public override IEnumerator InitialRequestData ()
		{
			yield break;
		}

		private void RankStateTextInit ()
		{
			// Compares the rank of the base gear's selected slot with the rank of the material
			// gear's selected slot.
			var baseRank = setting.BaseInfo.gearSubProc.ElementAt (setting.selectIndex[1]).SlotRank ();
			var matRank = setting.materialInfo.gearSubProc.ElementAt (setting.selectIndex[0]).SlotRank ();

			// Ranks are compared as ints. For example, base rank 2 and material rank 3 select
			// GUARDIAN_GEAR_A_10, while equal ranks select A_12.
			if (baseRank == matRank)
			{
				RankStateText.text = TextLocalize.GetLocalizeText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_A_12);
			}
			else if ((int)baseRank < (int)matRank)
			{
				RankStateText.text = TextLocalize.GetLocalizeText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_A_10);
			}
			else
			{
				RankStateText.text = TextLocalize.GetLocalizeText (CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GEAR_A_11);
			}

		}

		/// <summary>
		/// Initializes the screen.
		/// </summary>
		protected override void InitializeScreen ()
		{
			// Every tap starts a new sequence; the button stays disabled while one is still running.
			DecideButton.OnClickAsObservable ()
				.Where (_ => DecideButton.interactable)
				.Do (_ => DecideButton.interactable = false)
				.SelectMany (_ => InheritanceSeqence())
				.Subscribe ()
				.AddTo (this);

			base.InitializeScreen ();
		}

		IEnumerator InheritanceSeqence ()
		{
				// Filled by the result callback of GearImplant before the effect starts.
				gear_t newGear = null;
				// 戻るキーを押しても各APIの通信が切れないように変更する.
				base.setting.is_back_key = 0;

			//演出前にAPI.
			yield return ObservableJRpc.GearImplant (
				    setting.BaseInfo.uniqueId,
				    setting.selectIndex[1],
				    setting.materialInfo.uniqueId,
				    setting.selectIndex[0])
				    .StartAsCoroutine (result => newGear = result);

			//演出開始.
			SingletonBase<SePlayer>.Instance.Play (SE_ID_GEAR_INHERITANCE);
			// The effect prefab is instantiated on the screen manager's canvas. Its
			// GearInheritanceEffecrt component drives the animation.
			var go = SingletonBase<ScreenManager>.Instance.canvasObject.Add (InheritanceEffect);
			inheritanceEffect = go.GetComponent<GearInheritanceEffecrt> ();

			// The unlock flag is left at its default of false, so the unlock text stays hidden.
			inheritanceEffect.EffectStart (setting.BaseInfo.gearMain, setting.materialInfo.gearMain);
			//演出終了.
			yield return inheritanceEffect.EffectEndAsObservable ().StartAsCoroutine ();
			// The effect is destroyed only after its end event. The field is then cleared so
			// OnReleaseResources does not destroy it a second time.
			inheritanceEffect.gameObject.Destroy ();
			inheritanceEffect = null;

			//演出終了時のダイアログ処理.
			//新たなギア情報をもとにギア情報を更新させた状態でダイアログを呼び出す.
			var info = new GearInfo (newGear);
			// The base slot index is stored as SelectSlotIndex so that the dialog places its
			// new-item marker on that slot.
			info.SelectSlotIndex = setting.selectIndex [1];
			var set = new InheritanceSetting (new GearInheritanceData (info, setting.selectIndex [1]));
			// The dialog is subscribed to but not awaited. The back key and the button are
			// restored right after it is requested.
			SingletonBase<ScreenManager>.Instance.ShowDialog (InheritanceDialog, set)
				.Subscribe ()
				.AddTo (this);

			base.setting.is_back_key = 1;
			DecideButton.interactable = true;
		}


		/// <summary>
		/// Hides every navigation image and shows only the one at the material slot. Its sprite
		/// depends on the distance between the slots: the same slot uses g_move01, one apart uses
		/// g_move02, and more uses g_move03. When the material slot index is greater than the base
		/// slot index, the arrow is moved up by 100 and flipped vertically. For example, {2,0}
		/// gives g_move03, shifted and flipped.
		/// </summary>
		private void SetNavigation (int[] index)
		{
			foreach (var n in Navigations)
			{
				n.gameObject.SetActive (false);
			}

			Navigations [index [0]].gameObject.SetActive (true);
			var mo = Mathf.Abs (index [0] - index [1]);

			if (index [0] == index [1])
			{
				Navigations [index [0]].sprite = SpriteLoader.loadSprite ("g_move01");
			}
			else if (index [0] < index [1])
			{
				Navigations [index [0]].sprite = SpriteLoader.loadSprite (mo == 1 ? "g_move02" : "g_move03");
			}
			else if (index [0] > index [1])
			{
				Navigations [index [0]].sprite = SpriteLoader.loadSprite (mo == 1 ? "g_move02" : "g_move03");
				var pos = Navigations [index [0]].rectTransform.anchoredPosition;
				Navigations [index [0]].rectTransform.anchoredPosition = new Vector2 (pos.x, pos.y + 100);
				Navigations [index [0]].rectTransform.SetScale (new Vector2 (Navigations [index [0]].rectTransform.localScale.x, -1f));
			}
		}

		private IObservable<UniRx.Unit> PreloadEffectSE ()
		{

			var seIds = new int[] { SE_ID_GEAR_INHERITANCE };
			// Completes only when every listed sound effect has finished loading.
			return Observable.WhenAll (seIds.Select (seId => SingletonBase<SePlayer>.Instance.LoadAsync (seId, false)));
		}

		/// <summary>
		/// Raises the release resources event.
		/// </summary>
		public override void OnReleaseResources ()
		{
			// An exception during release is only logged, not thrown further.
			try
			{
				if (inheritanceEffect != null)
				{
					inheritanceEffect.Destroy ();
					inheritanceEffect = null;
				}

				base.OnReleaseResources ();
			}
			catch (Exception)
			{
				CodexUtil.DLog ("onReleaseResources");
			}

		}

		public override void onBackPressed ()
		{
			// DialogのCloseBtnを押したときに発生する
			base.onBackPressed ();
		}
	}
}
