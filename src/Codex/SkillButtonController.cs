/*
 * Drives one battle skill button. SetParameter fills it from an awake entry, and the pointer
 * triggers set up in Awake report hover and press to BattlePlayer. PointerEnter and PointerExit
 * switch the highlight, flavor text and MP preview. Choosing a skill takes two calls: SelectAction
 * stores a deferred action, and the SelectEffect coroutine plays the select animation and runs
 * that action once near its end. In description view the button only shows its flavor text and
 * sends nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Codex;
using UnityEngine.EventSystems;
using Unity.Linq;
using System.Linq;
using UniRx.Triggers;
using UniRx;
using jalraren.battle.v20150427;
using Datapool.Root;
using jalraren;
using Datapool;
using Datapool.MasterData;
using Datapool.Staticdata;
using Datapool.UserLocal;

namespace Codex
{
	public class SkillButtonController : Object2D
	{
		[SerializeField]
		protected TMPro.TextMeshProUGUI	skillNameText;
		[SerializeField]
		protected TMPro.TextMeshProUGUI	skillNameShadow;
		[SerializeField]
		Image 							flavorBg;
		[SerializeField]
		protected Text 					flavorText;
		[SerializeField]
		protected Image 				elementIcon;
		[SerializeField]
		protected Image 				effect;
		[SerializeField]
		Image[]							usempIcon;
		[SerializeField]
		protected SkillButtonHilight 	hilight;
		[SerializeField]
		private GameObject				blackOverlayRes;
		[SerializeField]
		GameObject						awakeOverrideRes;
		[SerializeField]
		GameObject						sparkAnimRes;

		protected Ability				currentAbility;	// サーバなしテストで変更する場合も
		protected Ability				nextAbility;
		public bool						enableUserEvent	= true;
		public Ability CurrentAbility					{ get { return currentAbility; } }
		/// <summary>
		/// Set by SetParameter when maybe_awake holds and awake_to is above zero; it picks the
		/// awakening branch of SelectEffect.
		/// </summary>
		protected bool 					isAwake			= false;
		/// <summary>
		/// Both read currentAbility, so they rely on SetParameter or the debug setter having run.
		/// </summary>
		public bool IsNormalAttack						{ get{ return currentAbility.is_basic_attack(); } }
		public bool IsSpecialAbility()					{ return currentAbility.IsSpecial(); }

		/// <summary>
		/// Position of the effect image, saved in Awake and again at the start of SelectEffect, and
		/// restored once the effect has faded.
		/// </summary>
		Vector3 		oldPosition;
		MpEnergyController mpController;
		public bool 	showDescriptionView 	= false;	// 超必殺の時true
		public bool 	Selected				= false;	// カーソルが合っている時
		public int 		buttonIndex				= 0;

		/// <summary>
		/// Set by SelectAction, then run once and cleared near the end of SelectEffect; without an
		/// earlier SelectAction the effect plays but sends nothing.
		/// </summary>
		System.Action	selectAction;

		protected override void Awake()
		{
			// add mouse event trigger
			oldPosition = effect.rectTransform.anchoredPosition;
			
			// Subscriptions end with this component through AddTo. Pointer up and drop both count
			// as a press, which is ignored while user events are off or the button is in
			// description view.
			var trigger = gameObject.SafeAddComponent<ObservableEventTrigger>();
			trigger.OnPointerUpAsObservable()
				.Merge(trigger.OnDropAsObservable())
				.Where(x => enableUserEvent && !showDescriptionView)
				.Subscribe(_ => 
				{
					BattlePlayer.Instance.SendSelectButtonIndex( buttonIndex );
				}).AddTo(this);

			trigger.OnPointerEnterAsObservable()
			   .Where(_ => enableUserEvent)
			   .Subscribe(_ =>
			{
				if (showDescriptionView)
				{
					SetFlavorVisible(true);
					return;
				}

				BattlePlayer.Instance.SendOnEnterButton( buttonIndex, currentAbility.ID, false );
			}).AddTo(this);

			   trigger.OnPointerExitAsObservable()
				.Where( _ => enableUserEvent )
			   .Subscribe(_ =>
			{
				// In description view the flavor text stays while Selected is true, that is, after
				// PointerEnter and before PointerExit.
				if (showDescriptionView && !Selected)
				{
					SetFlavorVisible(false);
				}
				
				if (showDescriptionView)return;
				BattlePlayer.Instance.SendOnExit(buttonIndex);
			}).AddTo(this);
		}

		/// <summary>
		/// Every duration is multiplied by effectTimeRate: at 0.5 the X stretch takes 0.15 s
		/// instead of 0.30 s.
		/// </summary>
		public virtual IEnumerator SelectEffect( ButtonLayerController buttonLayer , float effectTimeRate )
		{
			oldPosition = effect.rectTransform.anchoredPosition;

			effect.SetAlpha( 1.0f );

			LeanTween.scaleY(effect.gameObject, 0, 0.25f * effectTimeRate).setEase(LeanTweenType.easeInQuart);
			LeanTween.scaleX(effect.gameObject, 5, 0.30f * effectTimeRate).setEase(LeanTweenType.easeInQuart);

			if( isAwake )
			{
				GameObject 		overlay 	= null;
				RectTransform	overlayRect = null;

				// The overlay is inserted as the sibling right before buttonLayer. It fades to 70%
				// alpha before the effect fades and the awakening plays, then fades out and
				// destroys itself.
				overlay 		= buttonLayer.gameObject.AddBeforeSelf(blackOverlayRes);
				overlayRect 	= overlay.GetComponent<RectTransform>();
				yield return LeanTween.alpha( overlayRect , 0.7f , 0.3f * effectTimeRate ).setEase(LeanTweenType.easeInQuad).setFrom(0f).OnCompleteAsync().StartAsCoroutine();
				yield return LeanTween.alpha( effect.rectTransform , 0 , 0.35f * effectTimeRate ).setEase(LeanTweenType.easeInCirc).OnCompleteAsync().StartAsCoroutine();

				yield return ObservableAwakeEffect().StartAsCoroutine();

				LeanTween.alpha( overlayRect , 0 , 0.1f * effectTimeRate ).setDestroyOnComplete(true);
			}
			else
			{
				yield return LeanTween.alpha( effect.rectTransform , 0 , 0.35f * effectTimeRate ).setEase(LeanTweenType.easeInCirc).OnCompleteAsync().StartAsCoroutine();
			}

			if( selectAction != null )
			{
				selectAction();
				selectAction = null;
			}
			
			effect.rectTransform.anchoredPosition 	= oldPosition;
			effect.rectTransform.SetScale( new Vector3(1, 1.2f, 1) );

			var rectTransform	= GetComponent<RectTransform>();
			var parentRect		= gameObject.Parent().GetComponent<RectTransform>();

			// Slides the button to y = -(parent height - half its own height), keeping x: a
			// 300-high parent and a 100-high button give -250.
			LeanTween.move( rectTransform , new Vector2( rectTransform.anchoredPosition.x , -(parentRect.sizeDelta.y - (rectTransform.sizeDelta.y/2)) ) , 0.2f * effectTimeRate );
		}
		
		public void DisableButton()
		{
			SetFlavorVisible(false);
		}
		
		void SetFlavorVisible( bool visible )
		{
			if (visible)
			{
				flavorBg.enabled = true;
				flavorText.enabled = true;
			}
			else
			{
				flavorBg.enabled = false;
				flavorText.enabled = false;
			}
		}

		bool IsFlavorVisible()
		{
			return flavorBg.enabled || flavorText.enabled == true;
		}
		
		public bool CompareAbilityId( int abilityId )
		{
			return currentAbility.ID == abilityId;
		}
		
		public void HilightDisable()
		{
			hilight.enabled = false;
		}
		
		/// <summary>
		/// Fills the button from one awake entry. The button is disabled, and made description-only,
		/// if energy is short, if it is not this player's turn, if disable is set or if the skill is
		/// sealed.
		/// </summary>
		public virtual void SetParameter( abilityAwake awake , MpEnergyController mpCon , int haveMp, int index, bool myTurn, bool disable )
		{
			currentAbility 			= awake.CurrentAbility();
			nextAbility 			= awake.NextAbility();
			mpController			= mpCon;
			buttonIndex				= index;
			isAwake					= awake.maybe_awake && awake.awake_to > 0;

			CodexUtil.DLog( "abilityAwake = " + CodexUtil.DebugToJson( awake ) );

			skillNameText.text 		= currentAbility.name;
			skillNameShadow.text	= currentAbility.name;
			
			// Hides the icons past need_mp: with five icons and need_mp 2, icons 2 to 4 are
			// disabled, and the earlier ones are not re-enabled.
			foreach(var img in usempIcon.Skip(awake.need_mp) )
			{
				img.enabled = false;
			}

			flavorText.text 		= currentAbility.description;

			// Short MP makes the button description-only; it is still filled so its flavor text
			// can be shown.
			if (haveMp < awake.need_mp)
			{
				DisableButton();
				showDescriptionView = true;
			}
			elementIcon.sprite = currentAbility.ActionSprite();

			// 自分のターンではないとき
			// disableの時は無効にする
			if( !myTurn || disable || awake.is_sealed )
			{
				DisableButton();
				showDescriptionView = true;
			}
		}

		IEnumerator AwakeEffect()
		{
			SingletonBase<SePlayer>.Instance.Play(Battle2DController.SE_ID_AWAKE);

			// Opening the mask of the MaskButton child while the button's own fill drains from 1
			// to 0, both over 1.5 s, lets the awakened skill replace the old one.
			var maskChild		= gameObject.Child("MaskButton");
			maskChild.SetActive(true);
			var awaken			= maskChild.Add(awakeOverrideRes).GetComponent<AwakenOverrideButton>();
			awaken.SetAwakenAbility( nextAbility );

			var maskRect 		= maskChild.GetComponent<RectTransform>();

			// 左からマスクを開ける
			var maskTween		= LeanTween.value( maskChild , new Vector2(0,maskRect.sizeDelta.y) , maskRect.sizeDelta , 1.5f ).setEase(LeanTweenType.easeOutExpo);
			maskTween.setOnUpdateVector2( value => maskRect.sizeDelta = value );

			var image 			= gameObject.GetComponent<Image>();
			var imageTween		= LeanTween.value( gameObject , 1.0f , 0.0f , 1.5f ).setEase(LeanTweenType.easeOutExpo );
			imageTween.setOnUpdate(value => image.fillAmount = value);

			var sparkEffect 	= gameObject.Add(sparkAnimRes).GetComponent<SparkEffect>();

			// AwakeEffect ends when the spark animation finishes, not when these tweens do.
			yield return sparkEffect.ObservableSparkAnimation().StartAsCoroutine();
		}

		public IObservable<Unit> ObservableAwakeEffect()
		{
			return Observable.FromCoroutine( AwakeEffect );
		}

		/// <summary>
		/// Sends PE_Exit with a cost of 0 to the MP controller, clears Selected and restores the
		/// normal look.
		/// </summary>
		public virtual void PointerExit()
		{
			if (mpController != null)
			{
				ExecuteEvents.Execute<IRecieveUserAction>(mpController.gameObject, null, (receive, y) =>
					receive.OnPointerEvent(PointerEvent.PE_Exit, 0));
			}

			Selected = false;
			hilight.PointerExit();
			SetFlavorVisible(false);
		}

		/// <summary>
		/// Sends PE_Enter with the ability's consume_mp to the MP controller and marks the button
		/// Selected.
		/// </summary>
		virtual public void PointerEnter( bool force )
		{
			if (mpController != null)
			{
				ExecuteEvents.Execute<IRecieveUserAction>(mpController.gameObject, null, (receive, y) =>
					receive.OnPointerEvent(PointerEvent.PE_Enter, currentAbility.consume_mp));
			}

			Selected = true;
			hilight.PointerEnter();
			SetFlavorVisible(true);
		}
		
		/// <summary>
		/// Call this before SelectEffect ends, because that is where the stored action runs. A
		/// one-PTNR-target ability under manual control sets useAbility at once and later only
		/// opens target selection with clicked(true). Any other case sends the ability's series
		/// with clicked(false).
		/// </summary>
		public void SelectAction( System.Action<bool> clicked )
		{
			if( currentAbility.IsOnePTNRTarget() )
			{
				if( !BattlePlayer.Instance.battleData.ActiveAI() || BattlePlayer.Instance.battleData.NextGuardian.IsManual )
				{
					BattlePlayer.Instance.useAbility = currentAbility;
				}
			}

			selectAction = () =>
			{
				BattlePlayer.Instance.IsPrompt = false;

				// ターゲット選択
				if( currentAbility.IsOnePTNRTarget() )
				{
					// AIロジックを使わずに選択している場合はターゲットボタン選択
					if( !BattlePlayer.Instance.battleData.ActiveAI() || BattlePlayer.Instance.battleData.NextGuardian.IsManual )
					{
						BattlePlayer.Instance.IsTargetSelect = true;
						clicked( true );
						return;
					}
				}

				BattlePlayer.Instance.SendAction( currentAbility.series , DATAPOOL.ROOT.uid );
				clicked( false );
			};
		}

		// 選ばれなかった時のアニメーション
		public void NotSelect( float effectTimeRate )
		{
			DisableButton();
			enableUserEvent = false;

			var self 			= GetComponent<RectTransform>();
			var gap_x			= elementIcon.rectTransform.sizeDelta.x;

			// Moves the button right by its own width plus the element icon's width: x 0, width
			// 400 and icon 60 end at x 460.
			LeanTween.move( self , new Vector2( self.anchoredPosition.x + self.rect.width + gap_x , self.anchoredPosition.y ) , 0.2f * effectTimeRate ).setEase( LeanTweenType.easeInOutQuart );
		}

		/// <summary>
		/// Swaps the ability without an awake entry. It shows the first consume_mp children of
		/// UseMp and hides the rest, so consume_mp 3 out of five children leaves children 0 to 2
		/// active.
		/// </summary>
		public void ChangeCurrentAbilityForDebug(Ability ability)
		{
			currentAbility 			= ability;
			skillNameText.text 		= currentAbility.name;
			skillNameShadow.text	= currentAbility.name;
			
			var useMpArray = gameObject.Child("UseMp").Children();
			foreach(var go in useMpArray.Take( currentAbility.consume_mp ) )
			{
				go.SetActive(true);
			}
			foreach(var go in useMpArray.Skip( currentAbility.consume_mp ) )
			{
				go.SetActive(false);
			}

			flavorText.text 	= currentAbility.description;
			elementIcon.sprite 	= currentAbility.ActionSprite();
		}
	} // end of SkillButtonController
} // end of namespace Codex
