/*
 * Confirms a gacha draw before it starts. SetData reads the title's consume_type to choose icons,
 * unit label and balance source, shows the balance beside the cost, warns on a shortfall, and
 * disables OK only for friend-point titles that can't be paid. OnClickButton merges the close
 * button, which closes the dialog and emits false, with the OK button, which runs
 * GachaStartSequence to recheck the time window and balance and emits true only when the draw may
 * go on. SetData must be called before OK is clicked, since both read gData.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    public class GachaComfirmDialog : ScreenBase 
	{
		#region Serializable Table
		[SerializeField] private Button OkButton;
		[SerializeField] private Button CloseButton;
		[SerializeField] private Image title;
		[SerializeField] private Image useIcon;
		[SerializeField] private Image haveIcon;
		[SerializeField] private Text commentText;
		[SerializeField] private Text WarningText;
		[SerializeField] private Text HaveNum;
		[SerializeField] private Text ConsumeNum;
		[SerializeField] private Text HaveSufix;
		[SerializeField] private Text ConsumeSufix;
		#endregion

		private GachaData gData;

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			yield break;
		}

		public override void ViewDidAppear()
		{
			base.ViewDidAppear();
			TutorialStep();
		}
		
		public override IEnumerator InitialRequestData()
		{
			yield return ObservableJRpc.GetDischargeHistory().StartAsCoroutine();
			CodexUtil.DLog(DATAPOOL.ROOT.gacha_backlog.ToString());
		}

		public void SetData(GachaData data)
		{
			this.gData = data;

			// Types 1 and 2 are friend-point titles; in the balance lookup below, 4 reads coins
			// and 5 reads tickets.
			bool isFriendPoint = (gData.title.consume_type == 1 || gData.title.consume_type == 2);
			bool isTicket = (gData.title.consume_type == 5);
			bool isSignle = (gData.title.bulkdraw == 1);
			
			// The nested ternary reads tickets for this title on type 5, coins on type 4, and
			// friend points for any other type.
			int usePoint = gData.title.consume_type != 5 ? gData.title.consume_type != 4 ? UserData.FriendPoint() : UserData.Coin() : UserData.GachaTicket(gData.title);
			// Type 2 costs nothing, so its cost shows as 0 and the shortfall check cannot fire for
			// a non-negative balance.
			int consumeNum = (gData.title.consume_type == 2) ? 0 : gData.title.consume_num;
			string useName = string.Empty;

			// Every non-friend type starts with the coin look; a ticket title then swaps the icon
			// and unit below.
			if(!isFriendPoint)
			{
				this.title.sprite = SpriteLoader.loadSprite(isSignle ? "dialog_title57" : "dialog_title54");
				haveIcon.sprite = useIcon.sprite = SpriteLoader.loadSprite("h_coin_icon");
				useName = "コイン";
			}
			else
			{
				this.title.sprite = SpriteLoader.loadSprite(isSignle ? "dialog_title58" : "dialog_title54");
				haveIcon.sprite = useIcon.sprite = SpriteLoader.loadSprite("icon_fp");
				useName = "Pt";
			}

			if(isTicket)
			{
				haveIcon.sprite = useIcon.sprite = SpriteLoader.loadSprite("icon_ticket" + data.title.consume_item_id);
				useName = "枚";
			}

			// During the tutorial a fixed localized line replaces the group's sales comment.
			if(SingletonBase<TutorialController>.Instance.isTutorial())
			{
				commentText.text = TextLocalize.GetLocalizeText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_GRAB);
			}
			else
			{
				commentText.text = gData.group.complain_sell;
			}

			if(usePoint < consumeNum)
			{
				WarningText.enabled = true;
				if(isFriendPoint)
				{
					WarningText.text = TextLocalize.GetLocalizeText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_DIALOG_G_01);
				}
				else
				{
					WarningText.text = TextLocalize.GetLocalizeText(CONSTPARAM.Screen_text.ENUM_ID.GACHA_DIALOG_F_01);
				}
			}

			
			HaveNum.text = usePoint.ToString();
			ConsumeNum.text = consumeNum.ToString();
			
			// The unit label is shown only in the JP app.
			HaveSufix.text = ConsumeSufix.text = (ApplicationManager.IsJpApp) ? useName : string.Empty;


			// Coin and ticket shortfalls leave OK enabled; GachaStartSequence handles them on
			// click.
			if(isFriendPoint && (usePoint < consumeNum))
			{
				OkButton.interactable = false;
			}
		}

		private IObservable<bool> GachaStartSequence()
		{
			bool isTicket = (gData.title.consume_type == 5);
			bool isFree = (gData.title.consume_type == 1);
			bool isSignle = (gData.title.bulkdraw == 1);
			int usePoint = gData.title.consume_type != 5 ? gData.title.consume_type != 4 ? UserData.FriendPoint() : UserData.Coin() : UserData.GachaTicket(gData.title);
			int consumeNum = (gData.title.consume_type == 2) ? 0 : gData.title.consume_num;
			// GachaDrawChack returns -1 when the title's time check fails; the dialog then closes
			// and common dialog 39 is shown.
			bool isCheck = (GachaDrawChack(gData.group.tm_id) != -1);
			if(isCheck == false)
			{
				ScreenManager.Instance.CloseDialog();
				var resultData = DATAPOOL.ROOT.Dialogcommon.findById(39);
				ObservableDialog.Create(resultData).StartAsCoroutine(
					(result) =>
					{
						ScreenManager.Instance.CloseDialog();
					}
				);
				
				return Observable.Return(false);
			}

			// A shortfall on a title that is neither ticket nor type 1 opens common dialog 16,
			// titled by single or multi draw; its subscription lasts only as long as the current
			// screen.
			if(usePoint < consumeNum && !isTicket && !isFree)
			{
				var resultData = DATAPOOL.ROOT.Dialogcommon.findById(16);
				var dialog = Observable
					.Publish(
						ObservableDialog.Create(resultData,
							TextLocalize.CreateText( (isSignle)? 
								CONSTPARAM.Screen_text.ENUM_ID.GACHA_E_TITLE : CONSTPARAM.Screen_text.ENUM_ID.GACHA_I_TITLE
							))
					).RefCount();
				
					dialog.Subscribe( result =>
					{
						ScreenManager.Instance.CloseDialog(true);
					})
					.AddTo(ScreenManager.Instance.CurrentScreen)
				;

				return Observable.Return(false);
			}
			else if(usePoint < consumeNum)
			{
				// A type 1 shortfall shows common dialog 24, while a ticket shortfall just closes
				// without a message.
				if(isFree)
				{
					ScreenManager.Instance.CloseDialog();
					var resultData = DATAPOOL.ROOT.Dialogcommon.findById(24);
					ObservableDialog.Create(resultData).StartAsCoroutine(
						(result) =>
						{
							ScreenManager.Instance.CloseDialog();
						}
					);
					return Observable.Return(false);
				}
				if(isTicket)
				{
					ScreenManager.Instance.CloseDialog();
					return Observable.Return(false);
				}
			}
			
			// Do runs when the result is subscribed, so the dialog closes just before true reaches
			// the caller.
			return Observable.Return( true )
				.Do( _ =>
				{
					ScreenManager.Instance.CloseDialog();
				})
			;
		}

		public IObservable<bool> OnClickButton()
		{
			// On OK, SelectMany runs a new start sequence for each click and forwards its single
			// bool.
			return Observable.Merge(
				CloseButton.OnClickAsObservable()
					.Do( _ =>
					{
						ScreenManager.Instance.CloseDialog();
					})
					.Select( _ => false)
				,
				OkButton.OnClickAsObservable()
					.SelectMany( _ =>
						GachaStartSequence()
						)
					)
				;
		}
		
		/// <summary>
		/// ガチャが引けるかチェック
		/// tmIDが0なら正常としとく
		/// </summary>
		/// <param name="tmID"></param>
		/// <returns>チェック結果</returns>
		private int GachaDrawChack(int tmID)
		{
			// A tmID of 0 skips the lookup and returns 0, which counts as drawable; otherwise the
			// result comes from TimeUtils.CheckEvent.
			int returnID = 0;
			if(tmID != 0)
			{
				var tmData = DATAPOOL
				.ROOT
				.Timemanagement.findById(tmID)
				;

				returnID = TimeUtils.CheckEvent(tmData);
			}

			return returnID;
		}

		public void TutorialStep()
		{
			// In the tutorial the OK button is masked as the target and the next tutorial step is
			// shown.
			if(SingletonBase<TutorialController>.Instance.isTutorial())
			{
				SingletonBase<TutorialController>.Instance.SetMaskSelf(OkButton.transform);
				SingletonBase<TutorialController>.Instance.NextShow(false);
			}
		}
	}
}
